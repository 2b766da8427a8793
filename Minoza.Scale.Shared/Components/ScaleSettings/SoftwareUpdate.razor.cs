/*
 * Software settings: shows the installed version (GetCurrentVersion) and lets the operator look
 * for an update, which opens CheckForUpdateModal as a manual check.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Shared.Components.ScaleSettings.Controls;
using Minoza.Scale.Shared.Components.Update;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings;

public class SoftwareUpdate : ComponentBase
{
    [CascadingParameter] public IModalService? Modal { get; set; }
    [Inject] private IMediator Mediator { get; set; } = null!;

    /// <summary>
    /// Shows an ellipsis until GetCurrentVersion returns during initialization.
    /// </summary>
    private string Version { get; set; } = "…";

    protected override async Task OnInitializedAsync()
    {
        Version = await Mediator.Send(new GetCurrentVersion());
    }

    private async Task CheckForUpdate()
    {
        // The modal service arrives as a cascading parameter. When no cascade supplies it, a tap
        // only gives an error beep.
        if (Modal == null)
        {
            BeepService.ErrorBeep();
            return;
        }

        BeepService.KeyBeep();
        var parameters = new ModalParameters();
        parameters.Add(nameof(CheckForUpdateModal.IsManualCheck), true);
        // No title is passed and the header is hidden. DisableBackgroundCancel means a tap outside
        // the dialog does not close it.
        var modal = Modal.Show<CheckForUpdateModal>(null, parameters, new ModalOptions
        {
            HideHeader = true,
            DisableBackgroundCancel = true,
            Position = ModalPosition.Middle
        });
        // Awaiting the result keeps this handler running until the dialog closes. Because the
        // button callback is bound to this component, it re-renders afterwards.
        await modal.Result;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        SettingsRender.Section(builder, "Software", "Versie en updates van deze app", "fa fa-download", content =>
        {
            // Each helper call sits in its own region because every helper numbers its frames from
            // 0.
            content.OpenRegion(0);
            SettingsRender.Text(content, "Huidige versie", Version);
            content.CloseRegion();
            content.OpenRegion(1);
            SettingsRender.Row(content, "Updates", "Zoeken naar een nieuwe versie", row =>
                SettingsRender.Button(row, this, "Controleren op updates", "fa fa-arrow-up-from-bracket", CheckForUpdate));
            content.CloseRegion();
        });
    }
}
