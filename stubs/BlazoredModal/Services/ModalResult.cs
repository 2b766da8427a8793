// Stands in for Blazored.Modal's ModalResult (package not served): how a modal ended and the data it returned.
namespace Blazored.Modal.Services;

public class ModalResult
{
    private ModalResult(object? data, bool cancelled)
    {
        Data = data;
        Cancelled = cancelled;
    }

    public object? Data { get; }

    public bool Cancelled { get; }

    public static ModalResult Ok<T>(T result) => new(result, false);

    public static ModalResult Ok() => new(null, false);

    public static ModalResult Cancel() => new(null, true);
}
