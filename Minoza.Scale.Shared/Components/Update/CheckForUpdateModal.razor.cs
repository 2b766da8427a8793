/*
 * Shows a modal that asks the mediator whether an update is available, then offers to install it.
 * OnInitializedAsync runs the check with IsLoading set, so the first render shows the spinner. The
 * value left in UpdateInfo then picks which of three panes BuildRenderTree draws: searching,
 * update available, or up to date. A failed check closes the modal, and so does an automatic check
 * that finds nothing, so only a manual check shows the up-to-date pane. Choosing install sends
 * InstallUpdate with the same UpdateInfo, which downloads the release, applies it and restarts.
 */
using Blazored.Modal;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Minoza.Scale.Shared.Components.Shared;
using Velopack;

namespace Minoza.Scale.Shared.Components.Update;

public class CheckForUpdateModal : ComponentBase
{
    /// <summary>
    /// Supplied by Blazored.Modal to the component shown inside the modal; every close path goes
    /// through it.
    /// </summary>
    [CascadingParameter] BlazoredModalInstance ModalInstance { get; set; } = default!;

    [Parameter]
    public bool IsManualCheck { get; set; } = false;

    /// <summary>
    /// Null means there is no update to offer; both the close rule at initialisation and the render
    /// tree test it.
    /// </summary>
    public UpdateInfo? UpdateInfo { get; set; } = null!;

    private bool IsLoading { get; set; } = false;

    /// <summary>
    /// Set once installing starts and never reset here; it turns the install button into a spinner
    /// and disables both buttons.
    /// </summary>
    private bool IsUpdating { get; set; } = false;

    protected override async Task OnInitializedAsync()
    {
        IsLoading = true;
        try
        {
            UpdateInfo = await Mediator.Send(new CheckForUpdates());
        }
        catch
        {
            // Any failure of the check closes the modal, and UpdateInfo stays null.
            await ModalInstance.CloseAsync();
            // ignoring exceptions
        }

        if (UpdateInfo == null && !IsManualCheck) await ModalInstance.CloseAsync();
        IsLoading = false;
    }

    [Inject] private IMediator Mediator { get; set; }

    private async Task ApplyUpdate()
    {
        // Set before the await, so the render Blazor performs when this handler first yields shows
        // the spinner and the disabled buttons during the download.
        IsUpdating = true;
        await Mediator.Send(new InstallUpdate(UpdateInfo!));
        await ModalInstance.CloseAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per call site and must stay unique, since Blazor compares
        // renders by them; each branch uses its own range.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "update-modal");
        if (IsLoading)
        {
            builder.AddMarkupContent(2, "<div class=\"modal-head\"><div class=\"modal-icon\"><i class=\"fa fa-arrows-rotate fa-spin\"></i></div>\r\n            <div><div class=\"modal-title\">Zoeken naar updates</div>\r\n                <div class=\"modal-subtitle\">Even geduld…</div></div></div>\r\n        ");
            builder.OpenComponent<ScaleLoader>(3);
            builder.CloseComponent();
        }
        else if (UpdateInfo != null)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "modal-head");
            builder.AddMarkupContent(6, "<div class=\"modal-icon gold\"><i class=\"fa fa-cloud-arrow-down\"></i></div>\r\n            ");
            builder.OpenElement(7, "div");
            builder.AddMarkupContent(8, "<div class=\"modal-title\">Update beschikbaar</div>\r\n                ");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "modal-subtitle");
            builder.AddContent(11, "Versie ");
            // Shows the version of the target full release after the text "Versie ".
            builder.AddContent(12, UpdateInfo.TargetFullRelease.Version);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n        ");
            builder.AddMarkupContent(14, "<p class=\"modal-text\">Er is een nieuwe versie van de software beschikbaar. De weegschaal herstart na het installeren.</p>\r\n        ");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "modal-actions");

            builder.OpenComponent<TouchButton>(17);
            builder.AddAttribute(18, "Class", "touch-btn");
            // "Later" only closes the modal; nothing is downloaded or installed.
            builder.AddAttribute(19, "OnClick", EventCallback.Factory.Create(this, ModalInstance.CloseAsync));
            // TouchButton writes this value to the disabled attribute, so the button is disabled
            // while IsUpdating is true.
            builder.AddAttribute(20, "Disabled", IsUpdating);
            builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(22, "<span>Later</span>");
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(23, "\r\n            ");

            builder.OpenComponent<TouchButton>(24);
            builder.AddAttribute(25, "Class", "touch-btn gold");
            builder.AddAttribute(26, "OnClick", EventCallback.Factory.Create(this, ApplyUpdate));
            builder.AddAttribute(27, "Disabled", IsUpdating);
            builder.AddAttribute(28, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(29, "i");
                // Both the icon and the label follow IsUpdating: a spinner and "Installeren…"
                // while installing, a download icon and "Nu installeren" before that.
                content.AddAttribute(30, "class", "fa " + (IsUpdating ? "fa-circle-notch fa-spin" : "fa-download"));
                content.CloseElement();
                content.AddMarkupContent(31, "\r\n                ");
                content.OpenElement(32, "span");
                content.AddContent(33, IsUpdating ? "Installeren…" : "Nu installeren");
                content.CloseElement();
            }));
            builder.CloseComponent();

            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(34, "<div class=\"modal-head\"><div class=\"modal-icon success\"><i class=\"fa fa-check\"></i></div>\r\n            <div><div class=\"modal-title\">Helemaal bijgewerkt</div>\r\n                <div class=\"modal-subtitle\">Er zijn geen updates beschikbaar.</div></div></div>\r\n        ");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "modal-actions");
            builder.OpenElement(37, "button");
            builder.AddAttribute(38, "class", "touch-btn primary");
            // A plain button rather than a TouchButton, so it reacts to click events on every
            // device.
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ModalInstance.CloseAsync));
            builder.AddMarkupContent(40, "<span>Sluiten</span>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
