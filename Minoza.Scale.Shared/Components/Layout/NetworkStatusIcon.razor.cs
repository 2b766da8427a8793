/*
 * Shows a network icon whose CSS class and Dutch tooltip follow the internet service's connection
 * state. It subscribes to ConnectionChanged during initialization, takes its starting value from
 * LastKnownState, and unsubscribes in Dispose.
 */
using Minoza.Scale.Shared.Infrastructure;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

public class NetworkStatusIcon : ComponentBase, IDisposable
{
    [Inject]
    private IInternetService InternetService { get; set; } = default!;

    [Inject]
    private IMediator Mediator { get; set; } = default!;

    private bool _connected;

    protected override void OnInitialized()
    {
        InternetService.ConnectionChanged += OnConnectionChanged;
        // A null last-known state counts as offline until the first ConnectionChanged event
        // arrives.
        _connected = InternetService.LastKnownState ?? false;
    }

    private void OnConnectionChanged(bool connected)
    {
        // The event can be raised outside the renderer's context, so the field update and the
        // re-render are marshalled through InvokeAsync.
        InvokeAsync(() =>
        {
            _connected = connected;
            StateHasChanged();
        });
    }

    public void Dispose() => InternetService.ConnectionChanged -= OnConnectionChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "icon " + (_connected ? "online" : "offline"));
        builder.AddAttribute(2, "title", _connected ? "Verbonden met internet" : "Geen internetverbinding");
        builder.AddMarkupContent(3, "<i class=\"fa fa-network-wired\"></i>\r\n    <span class=\"dot\"></span>");
        builder.CloseElement();
    }
}
