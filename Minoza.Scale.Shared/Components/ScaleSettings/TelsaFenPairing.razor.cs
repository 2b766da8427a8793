/*
 * Pairs this scale with the TelsaFen back office: "Koppelen" registers the device (its device id)
 * and then polls every 5 seconds until the back office approves it (a 409 answer means: not yet).
 * The client keeps the token the back office hands out; the sync uses it from then on.
 */
using Minoza.Scale.Shared.Components.ScaleSettings.Controls;
using Minoza.Scale.Shared.Infrastructure;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Minoza.Scale.Shared.Components.ScaleSettings;

public class TelsaFenPairing : ComponentBase, IDisposable
{
    private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(5);

    [Inject] private ITelsaFenClient TelsaFenClient { get; set; } = null!;

    /// <summary>
    /// Dispose cancels this token and then disposes it, which ends a running Pair at its next
    /// awaited call.
    /// </summary>
    private readonly CancellationTokenSource _cancellation = new();
    private string DeviceId { get; } = ScaleJobSubscriberService.DeviceId;
    private string Status { get; set; } = "Niet gekoppeld vanaf dit scherm";
    private bool IsPairing { get; set; }

    private async Task Pair()
    {
        BeepService.KeyBeep();
        // IsPairing disables the button and changes its text, so a second Pair cannot start while
        // one is running.
        IsPairing = true;
        Status = "Aanmelden bij TelsaFen…";
        try
        {
            await TelsaFenClient.RegisterAsync(new DeviceRegistrationRequest { DeviceId = DeviceId, DeviceName = DeviceId }, _cancellation.Token);
            Status = "Wachten op goedkeuring in TelsaFen…";
            // Rendered by hand because the handler keeps running through the poll loop, which can
            // take many rounds before the bound callback's re-render happens.
            StateHasChanged();

            while (true)
            {
                try
                {
                    await TelsaFenClient.PollAsync(new DeviceRegistrationPollRequest { DeviceId = DeviceId }, _cancellation.Token);
                    Status = "Gekoppeld";
                    BeepService.SuccessBeep();
                    break;
                }
                catch (ApiException e) when (e.StatusCode == 409)
                {
                    // A 409 means not approved yet: wait PollInterval (5 seconds) and poll again.
                    // The loop has no round limit and ends on approval, on any other error, or on
                    // cancellation.
                    await Task.Delay(PollInterval, _cancellation.Token);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation comes from Dispose, so the method returns without touching state or
            // rendering. A cancelled Task.Delay also lands here, because TaskCanceledException
            // derives from OperationCanceledException.
            return;
        }
        catch (Exception)
        {
            // Any other failure, whether from registering or from a poll answer other than 409,
            // beeps and shows the connection hint.
            BeepService.ErrorBeep();
            Status = "Koppelen mislukt. Controleer de verbinding met TelsaFen.";
        }

        // Reached after success or after a failure that was not a cancellation, and re-enables the
        // button.
        IsPairing = false;
        StateHasChanged();
    }

    public void Dispose()
    {
        _cancellation.Cancel();
        _cancellation.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        SettingsRender.Section(builder, "TelsaFen", "Koppeling met het TelsaFen back office voor producten, labels en acties", "fa fa-link", content =>
        {
            content.OpenRegion(0);
            SettingsRender.Text(content, "Apparaat", DeviceId);
            content.CloseRegion();
            content.OpenRegion(1);
            SettingsRender.Text(content, "Status", Status);
            content.CloseRegion();
            content.OpenRegion(2);
            SettingsRender.Row(content, "Koppelen", "Meld deze weegschaal aan en keur hem goed in TelsaFen", row =>
                SettingsRender.Button(row, this, IsPairing ? "Bezig…" : "Koppelen", "fa fa-link", Pair, IsPairing));
            content.CloseRegion();
        });
    }
}
