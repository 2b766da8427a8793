// Stands in for Blazored.Modal's modal reference (package not served): one open modal and the task its caller awaits.
namespace Blazored.Modal.Services;

internal sealed class ModalReference : IModalReference
{
    private readonly ModalService _service;
    private readonly TaskCompletionSource<ModalResult> _result =
        new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal ModalReference(ModalService service, Type componentType, string? title, ModalParameters parameters,
        ModalOptions options)
    {
        _service = service;
        ComponentType = componentType;
        Title = title;
        Parameters = parameters;
        Options = options;
        Instance = new BlazoredModalInstance(this);
    }

    internal Guid Id { get; } = Guid.NewGuid();
    internal Type ComponentType { get; }
    internal string? Title { get; }
    internal ModalParameters Parameters { get; }
    internal ModalOptions Options { get; }
    internal BlazoredModalInstance Instance { get; }

    public Task<ModalResult> Result => _result.Task;

    public void Close() => Dismiss(ModalResult.Ok());

    /// <summary>Takes the modal off the screen and completes Result; a second close does nothing.</summary>
    internal void Dismiss(ModalResult result)
    {
        _service.Remove(this);
        _result.TrySetResult(result);
    }
}
