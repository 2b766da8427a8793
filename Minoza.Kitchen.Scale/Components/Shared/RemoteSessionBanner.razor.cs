/*
 * Shows a clickable chip only while the agent reports an active remote session, and clicking it
 * asks the agent to stop the session. Every Changed event from the agent triggers a re-render, and
 * the handler is removed on dispose.
 */
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Minoza.Kitchen.Scale.Components.Shared;

public class RemoteSessionBanner : ComponentBase, IDisposable
{
    [Inject] private ScaleAgentService Agent { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Agent.RemoteSessionActive)
            return;

        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "chip remote");
        // Stop returns the agent's task, so the callback awaits it before re-rendering.
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Stop));
        builder.AddAttribute(3, "title", "Deze weegschaal wordt op afstand bekeken");
        builder.AddMarkupContent(4, "<i class=\"fa fa-desktop\"></i> Op afstand ");
        builder.AddMarkupContent(5, "<span class=\"stop\"><i class=\"fa fa-xmark\"></i></span>");
        builder.CloseElement();
    }

    protected override void OnInitialized() => Agent.Changed += OnChanged;

    private Task Stop() => Agent.StopRemoteSessionAsync();
    /// <summary>
    /// InvokeAsync is needed because Changed may be raised off the renderer's thread.
    /// </summary>
    private void OnChanged() => _ = InvokeAsync(StateHasChanged);
    public void Dispose() => Agent.Changed -= OnChanged;
}
