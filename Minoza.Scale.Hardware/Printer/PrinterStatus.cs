/*
 * The result of a printer command. The callers name the same results in several ways; those names are
 * aliases of one value.
 */
namespace Minoza.Scale.Hardware.Printer;

public enum PrinterStatus
{
    Normal = 0,
    Success = Normal,
    Ok = Normal,

    /// <summary>The previous label is still on the printer.</summary>
    RemoveLabel = 1,
    TakeLabelError = RemoveLabel,

    EndOfRoll = 2,
    PaperOutError = EndOfRoll,

    Cancelled = 3,
    PrintCanceled = Cancelled,

    Error = 4,

    NotConnected = 5,
    PrinterNotFoundError = NotConnected,
}
