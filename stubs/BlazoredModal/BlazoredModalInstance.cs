// Stands in for Blazored.Modal's BlazoredModalInstance (package not served): cascaded to the component shown in a
// modal, which closes its modal through it. One made with new (outside a modal) closes nothing.
using Blazored.Modal.Services;

namespace Blazored.Modal;

public class BlazoredModalInstance
{
    private readonly ModalReference? _reference;

    public BlazoredModalInstance()
    {
    }

    internal BlazoredModalInstance(ModalReference reference)
    {
        _reference = reference;
    }

    public Task CloseAsync() => CloseAsync(ModalResult.Ok());

    public Task CloseAsync(ModalResult modalResult)
    {
        _reference?.Dismiss(modalResult);
        return Task.CompletedTask;
    }

    public Task CancelAsync() => CloseAsync(ModalResult.Cancel());
}
