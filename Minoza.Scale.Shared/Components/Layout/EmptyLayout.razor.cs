/*
 * Wraps a page in a bare frame whose CSS class depends on the scale model, with no top bar. Device
 * settings are fetched through MediatR during initialization and again after the first render.
 * Each fetch replaces the cascaded value and forces a re-render, so the class follows the latest
 * settings.
 */
using Minoza.Scale.Data;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.Layout;

public class EmptyLayout : LayoutComponentBase
{
    [CascadingParameter] public DeviceSettings DeviceSettings { get; set; } = default!;
    [Inject] private IMediator Mediator { get; set; } = default!;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            DeviceSettings = await Mediator.Send(new GetDeviceSettings());
            StateHasChanged();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        DeviceSettings = await Mediator.Send(new GetDeviceSettings());
        StateHasChanged();
    }

    private string GetClass()
    {
        // Multihead gets "zoom" and DrarevexMax gets "zoom drarevex-max"; every other model falls
        // through to no extra class, leaving only "main x600 ".
        switch (DeviceSettings.ScaleType)
        {
            case ScaleType.Multihead:
                return "zoom";
            case ScaleType.DrarevexMax:
                return "zoom drarevex-max";
        }

        return string.Empty;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "main x600 " + GetClass());
        builder.AddAttribute(2, "b-3q79uemdl1");
        builder.AddContent(3, Body);
        builder.CloseElement();
    }
}
