// Stands in for Blazored.Modal's modal service (package not served): keeps the open modals, in the order opened;
// CascadingBlazoredModal renders them. Show and Close may be called from any thread.
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services;

internal sealed class ModalService : IModalService
{
    private readonly object _lock = new();
    private readonly List<ModalReference> _modals = new();

    /// <summary>Raised after a modal opened or closed.</summary>
    internal event Action? Changed;

    internal IReadOnlyList<ModalReference> OpenModals
    {
        get
        {
            lock (_lock) return _modals.ToArray();
        }
    }

    public IModalReference Show<TComponent>(string? title, ModalOptions options) where TComponent : IComponent
        => Show<TComponent>(title, new ModalParameters(), options);

    public IModalReference Show<TComponent>(string? title, ModalParameters parameters, ModalOptions? options = null)
        where TComponent : IComponent
    {
        var reference = new ModalReference(this, typeof(TComponent), title, parameters ?? new ModalParameters(),
            options ?? new ModalOptions());
        lock (_lock) _modals.Add(reference);
        Changed?.Invoke();
        return reference;
    }

    internal bool Remove(ModalReference reference)
    {
        bool removed;
        lock (_lock) removed = _modals.Remove(reference);
        if (removed) Changed?.Invoke();
        return removed;
    }
}
