// Stands in for Blazored.Modal's IModalService (package not served): opens a component in a modal.
using Microsoft.AspNetCore.Components;

namespace Blazored.Modal.Services;

public interface IModalService
{
    IModalReference Show<TComponent>(string? title, ModalOptions options) where TComponent : IComponent;

    IModalReference Show<TComponent>(string? title, ModalParameters parameters, ModalOptions? options = null)
        where TComponent : IComponent;
}
