/*
 * Wraps pages in the main frame: a top bar with navigation buttons and a status area, above a
 * container that holds the page body. The cascaded device settings decide which optional buttons
 * appear and which zoom class the frame gets. Clicking the sync icon runs Sync, which sets
 * isSyncing so the icon spins and the button shows as busy. Sync then sends a MediatR request to
 * the back office chosen by the data source and shows an error toast if the request throws.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.DataSync;
using Minoza.Scale.Shared.Components.Shared;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NetworkInterfaceType = System.Net.NetworkInformation.NetworkInterfaceType;

namespace Minoza.Scale.Shared.Components.Layout;

public class MainLayout : LayoutComponentBase
{
    [CascadingParameter] public DeviceSettings DeviceSettings { get; set; } = new();
    [Inject] private AlertService AlertService { get; set; } = default!;
    [Inject] private IModalService ModalService { get; set; } = default!;
    [Inject] private IPrinterService PrinterService { get; set; } = default!;
    [Inject] private IMediator Mediator { get; set; } = default!;

    /// <summary>
    /// When true, the status area shows an extra bug icon with the "staging" class.
    /// </summary>
    private bool isStagingEnvironment;

    /// <summary>
    /// True while a sync request runs; it drives the spinning icon and the "busy" class on the sync
    /// button.
    /// </summary>
    private bool isSyncing;

    private async Task Sync()
    {
        // The flag is set and pushed to the UI before the request is awaited, so the spinner is
        // visible for the whole sync.
        isSyncing = true;
        await InvokeAsync(() =>
        {
            StateHasChanged();
        });


        try
        {
            // A Local data source syncs with the scale manager; any other value syncs with
            // TelsaFen.
            if (DeviceSettings.DataSource == DataSource.Local)
            {
                await Mediator.Send(new SyncScaleManager());
            }
            else
            {
                await Mediator.Send(new SyncTelsaFen());
            }
        }
        catch (Exception)
        {
            // Any exception from either request ends up here, so the user gets a toast instead of
            // an unhandled error.
            AlertService.ShowToast("Synchronisatie mislukt. Controleer internet en TelsaFen koppeling.",
                ToastLevel.Error);
        }
        finally
        {
            // Cleared in finally whether the request succeeded or threw, so the icon returns to
            // its idle state after every attempt.
            isSyncing = false;

            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
    }

    private string GetClass()
    {
        switch (DeviceSettings.ScaleType)
        {
            case ScaleType.Multihead:
                return "zoom";
            case ScaleType.DrarevexMax:
                return "zoom drarevex-max";
        }

        return string.Empty;
    }

    private void ToggleEnv()
    {
        // Plays a key beep before waiting, reinitializing and re-rendering.
        BeepService.KeyBeep();
        // zodat de data wordt geinitialiseerd.
        Thread.Sleep(2000);
        OnInitialized();
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "main x600 " + GetClass());
        builder.AddAttribute(2, "b-t4z264jz0f");
        builder.OpenComponent<ScaleTopBar>(3);
        // Bediening is always shown; it links to /labeling and is marked active on both /labeling
        // and the root path.
        builder.AddAttribute(4, "Navigation", (RenderFragment)(navigation =>
        {
            navigation.OpenComponent<TopBarButton>(5);
            navigation.AddAttribute(6, "Href", "/labeling");
            navigation.AddAttribute(7, "Match", new[] { "/labeling", "/" });
            navigation.AddAttribute(8, "Icon", "fa-desktop");
            navigation.AddAttribute(9, "Label", "Bediening");
            navigation.CloseComponent();

            // The optional buttons keep fixed sequence numbers whether or not they render, so
            // Blazor's diff can still match the later buttons when these settings change.
            if (DeviceSettings.UseSelfService)
            {
                navigation.OpenComponent<TopBarButton>(10);
                navigation.AddAttribute(11, "Href", "/selfservice");
                navigation.AddAttribute(12, "Icon", "fa-keyboard");
                navigation.AddAttribute(13, "Label", "Zelfservice");
                navigation.CloseComponent();
            }

            if (DeviceSettings.UseButcher)
            {
                navigation.OpenComponent<TopBarButton>(14);
                navigation.AddAttribute(15, "Href", "/butcher/order/list");
                navigation.AddAttribute(16, "Match", new[] { "/butcher" });
                navigation.AddAttribute(17, "Icon", "fa-file-alt");
                navigation.AddAttribute(18, "Label", "Slagerij");
                navigation.CloseComponent();
            }

            // The appointments and settings buttons are always shown and carry only an icon, with
            // no label.
            navigation.OpenComponent<TopBarButton>(19);
            navigation.AddAttribute(20, "Href", "/appointments");
            navigation.AddAttribute(21, "Icon", "fa-calendar-alt");
            navigation.CloseComponent();
            navigation.AddMarkupContent(22, "\r\n            ");
            navigation.OpenComponent<TopBarButton>(23);
            navigation.AddAttribute(24, "Href", "/settings");
            navigation.AddAttribute(25, "Icon", "fa-cog");
            navigation.CloseComponent();
        }));
        builder.AddAttribute(26, "Status", (RenderFragment)(status =>
        {
            status.OpenElement(27, "div");
            // While syncing, the wrapper class is "icon busy" and the icon class is "fas fa-sync
            // fa-spin"; when idle they are "icon " and "fas fa-sync-alt".
            status.AddAttribute(28, "class", "icon " + (isSyncing ? "busy" : ""));
            // The callback is bound to this component, so the layout re-renders once the handler
            // completes.
            status.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Sync));
            status.AddAttribute(30, "b-t4z264jz0f");
            status.OpenElement(31, "i");
            status.AddAttribute(32, "class", "fas " + (isSyncing ? "fa-sync fa-spin" : "fa-sync-alt"));
            status.AddAttribute(33, "b-t4z264jz0f");
            status.CloseElement();
            status.CloseElement();
            status.AddMarkupContent(34, "\r\n            ");
            status.OpenComponent<NetworkStatusIcon>(35);
            status.CloseComponent();

            if (isStagingEnvironment)
            {
                status.AddMarkupContent(36,
                    "<div class=\"icon staging\" b-t4z264jz0f><i class=\"fa fa-bug\" b-t4z264jz0f></i></div>");
            }
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(37, "\r\n    ");
        builder.OpenElement(38, "div");
        builder.AddAttribute(39, "class", "main-container");
        builder.AddAttribute(40, "b-t4z264jz0f");
        // Page content goes into the main container below the top bar.
        builder.AddContent(41, Body);
        builder.CloseElement();
        builder.CloseElement();
    }
}
