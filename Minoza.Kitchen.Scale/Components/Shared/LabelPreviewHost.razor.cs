/*
 * Shows each label the simulated printer produces in a modal, instead of printing it. On init it
 * subscribes to the simulator printer's LabelPrinted event, but only when the hardware options
 * enable the simulator. Each label is encoded as a PNG data URI and stored, which makes the next
 * render show the modal; clearing the value hides it again. Dispose removes the handler.
 */
using Minoza.Scale.Hardware;
using Minoza.Scale.Hardware.Printer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Png;

namespace Minoza.Kitchen.Scale.Components.Shared;

/// <summary>
/// Toont het gesimuleerde etiket — in plaats van het echt te printen.
/// Luistert naar de simulator-printer.
/// </summary>
public class LabelPreviewHost : ComponentBase, IDisposable
{
    [Inject] private IServiceProvider Services { get; set; } = default!;

    /// <summary>
    /// Null means nothing is shown; a newer label replaces the one on screen.
    /// </summary>
    private string? _image;
    private SimulatorLabelPrinter? _printer;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_image is null)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "overlay");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _image = null));

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "modal");
        builder.AddEventStopPropagationAttribute(5, "onclick", true);
        builder.AddMarkupContent(6, "<h2><i class=\"fa fa-print\"></i> Gesimuleerd etiket</h2> ");

        builder.OpenElement(7, "img");
        builder.AddAttribute(8, "class", "label-image");
        builder.AddAttribute(9, "src", _image);
        builder.AddAttribute(10, "alt", "Etiket");
        builder.CloseElement();

        builder.AddMarkupContent(11, " ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "modal-actions");
        builder.OpenElement(14, "button");
        builder.AddAttribute(15, "class", "btn primary");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _image = null));
        builder.AddContent(17, "Sluiten");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        if (Services.GetRequiredService<ScaleHardwareOptions>().UseSimulator)
        {
            _printer = Services.GetRequiredService<SimulatorLabelPrinter>();
            _printer.LabelPrinted += OnLabelPrinted;
        }
    }

    /// <summary>
    /// The image is disposed here once it is encoded, so it cannot be used after this handler
    /// returns. InvokeAsync moves the re-render onto the renderer's context, because the event may
    /// fire on another thread.
    /// </summary>
    private void OnLabelPrinted(Image label)
    {
        using (label)
            _image = label.ToBase64String(PngFormat.Instance);
        _ = InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        // _printer is only set in simulator mode, so otherwise there is nothing to unsubscribe.
        if (_printer is not null)
            _printer.LabelPrinted -= OnLabelPrinted;
    }
}
