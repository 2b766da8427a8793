// Stands in for Blazored.Modal's CascadingBlazoredModal (package not served): wraps the app, cascades the
// IModalService to it, and renders the open modals over the page: a dark background and a dialog (title bar unless
// HideHeader) holding the component with its parameters and a cascaded BlazoredModalInstance.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Blazored.Modal;

public class CascadingBlazoredModal : ComponentBase, IDisposable
{
    [Inject] private IModalService ModalService { get; set; } = default!;

    /// <summary>
    /// ChildContent is the only parameter here. Blazored.Modal's CascadingBlazoredModal also takes
    /// defaults for every modal, such as Position, HideHeader, DisableBackgroundCancel and Class.
    /// This stub cannot receive them, so only each modal's own ModalOptions apply.
    /// </summary>
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void OnInitialized()
    {
        if (ModalService is ModalService service) service.Changed += OnModalsChanged;
    }

    private void OnModalsChanged() => _ = InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<IModalService>>(0);
        builder.AddAttribute(1, "Value", ModalService);
        builder.AddAttribute(2, "IsFixed", true);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.AddContent(4, ChildContent);

            var modals = (ModalService as ModalService)?.OpenModals ?? [];
            for (var i = 0; i < modals.Count; i++)
            {
                RenderModal(content, modals[i], 1050 + i);
            }
        }));
        builder.CloseComponent();
    }

    private void RenderModal(RenderTreeBuilder builder, ModalReference modal, int zIndex)
    {
        var options = modal.Options;
        var position = options.Position ?? ModalPosition.Middle;
        var (positionClass, justify, align) = position switch
        {
            ModalPosition.TopLeft => ("bm-top-left", "flex-start", "flex-start"),
            ModalPosition.TopCenter => ("bm-top-center", "center", "flex-start"),
            _ => ("bm-middle", "center", "center")
        };

        builder.OpenElement(10, "div");
        builder.SetKey(modal.Id);
        builder.AddAttribute(11, "class", $"bm-container {positionClass}");
        builder.AddAttribute(12, "style",
            $"position:fixed;inset:0;z-index:{zIndex};display:flex;justify-content:{justify};align-items:{align};padding:1rem;");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "bm-overlay");
        builder.AddAttribute(15, "style", "position:absolute;inset:0;background:rgba(0,0,0,0.5);");
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            if (options.DisableBackgroundCancel != true) modal.Dismiss(ModalResult.Cancel());
        }));
        builder.CloseElement();

        if (options.UseCustomLayout == true)
        {
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "bm-custom-layout");
            builder.AddAttribute(19, "style", "position:relative;");
            RenderContent(builder, modal);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", string.IsNullOrWhiteSpace(options.Class)
                ? "blazored-modal"
                : $"blazored-modal {options.Class}");
            builder.AddAttribute(22, "role", "dialog");
            builder.AddAttribute(23, "style",
                "position:relative;background:#fff;border-radius:.5rem;padding:1rem;max-width:95vw;max-height:95vh;overflow:auto;");

            if (options.HideHeader != true)
            {
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "bm-header");
                builder.AddAttribute(26, "style", "display:flex;justify-content:space-between;align-items:center;margin-bottom:.5rem;");
                builder.OpenElement(27, "h3");
                builder.AddAttribute(28, "class", "bm-title");
                builder.AddContent(29, modal.Title);
                builder.CloseElement();
                builder.OpenElement(30, "button");
                builder.AddAttribute(31, "type", "button");
                builder.AddAttribute(32, "class", "bm-close");
                builder.AddAttribute(33, "aria-label", "Sluiten");
                builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => modal.Dismiss(ModalResult.Cancel())));
                builder.AddContent(35, "×");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "bm-content");
            RenderContent(builder, modal);
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private static void RenderContent(RenderTreeBuilder builder, ModalReference modal)
    {
        builder.OpenComponent<CascadingValue<BlazoredModalInstance>>(40);
        builder.AddAttribute(41, "Value", modal.Instance);
        builder.AddAttribute(42, "IsFixed", true);
        builder.AddAttribute(43, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent(44, modal.ComponentType);
            foreach (var (name, value) in modal.Parameters.Values)
            {
                content.AddAttribute(45, name, value);
            }
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    public void Dispose()
    {
        if (ModalService is ModalService service) service.Changed -= OnModalsChanged;
    }
}
