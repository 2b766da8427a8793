/*
 * Message kinds numbered 0 to 3, with Success first and therefore the default.
 */
namespace Slagerij.Core.Data.Models
{
    public enum MeldingType
    {
        Success,
        Information,
        Warning,
        Error
    }
}
