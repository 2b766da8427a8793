/*
 * Gives each batch status the Dutch word that screens show, as an extension method on the status.
 */
using Minoza.Kitchen.Core.Contracts;

namespace Minoza.Kitchen.Core;

/// <summary>Dutch names of the batch statuses for screens.</summary>
public static class BatchStatusInfo
{
    /// <summary>
    /// Any value outside the four named statuses falls back to the enum's own name.
    /// </summary>
    public static string DutchName(this BatchStatus status) => status switch
    {
        BatchStatus.Open      => "Open",
        BatchStatus.Used      => "Op",
        BatchStatus.Discarded => "Weggegooid",
        BatchStatus.Ontdooid  => "Ontdooid",
        _                     => status.ToString(),
    };
}
