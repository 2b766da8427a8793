/*
 * Blazor settings component for a loadcell scale. It shows the live loadcell status and a shared
 * log, and lets the operator choose automatic or named JIDA board selection, restart the weight
 * service, scan for boards, zero or tare the scale, and copy or clear the log. Log and
 * weight-service events only set a dirty flag. A 500 ms timer polls that flag and re-renders
 * through InvokeAsync, so a burst of events causes at most one refresh per tick. Setting edits go
 * through Save, and a restart rebinds the component to the returned service. Dispose stops the
 * timer and detaches both event handlers.
 */
using Minoza.Scale.Hardware.Loadcell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Shared.Keyboard;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Minoza.Scale.Shared.Components.ScaleSettings
{
    public partial class LoadcellSettings : ComponentBase, IDisposable
    {
        [CascadingParameter]
        private DeviceSettings DeviceSettings { get; set; } = new();

        [CascadingParameter]
        public IModalService Modal { get; set; }
        
        [Inject]
        private IJSRuntime JS { get; set; }
        [Inject]
        private IServiceProvider ServiceProvider { get; set; }
        [Inject]
        private WeightFactory WeightFactory { get; set; }
        [Inject]
        private IMediator Mediator { get; set; }
        private static readonly KeyValuePair<ScaleType, string>[] ScaleTypeOptions =
        {
            new(ScaleType.UC_HTT_M, "UC HTT-M"),
            new(ScaleType.UC_CDDT_M, "UC CDDT-M"),
            new(ScaleType.Drarevex, "Drarevex"),
            new(ScaleType.DrarevexMax, "Drarevex Max")
        };

        private System.Threading.Timer _refreshTimer;

        /// <summary>
        /// Written by event handlers and read on the timer's thread-pool callback, so it is
        /// volatile to keep those threads seeing each other's writes.
        /// </summary>
        private volatile bool _dirty;

        private LoadcellLog Log => LoadcellLog.Instance;

        private IReadOnlyList<LoadcellLogEntry> Entries { get; set; } = Array.Empty<LoadcellLogEntry>();

        /// <summary>
        /// Resolved on every access; GetService returns null when the service is not registered,
        /// which is why callers use Uc?.
        /// </summary>
        private UcWeightService Uc => ServiceProvider.GetService<UcWeightService>();


        private WeightService WeightService { get; set; }
        
        /// <summary>
        /// An empty or whitespace board name means the board is chosen automatically.
        /// </summary>
        private bool IsAutomatic => string.IsNullOrWhiteSpace(DeviceSettings.JidaBoardName);

        private bool SettingsChanged { get; set; }
        private bool IsBusy { get; set; }
        private bool Copied { get; set; }

        protected override void OnInitialized()
        {
            Entries = Log.Entries;
            Log.Changed += MarkDirty;

            Subscribe(WeightFactory.GetWeightService());

            // First fires after 500 ms, then every 500 ms, on a thread-pool thread.
            _refreshTimer = new System.Threading.Timer(_ => Refresh(), null, 500, 500);
        }
        
        /// <summary>
        /// A null WeightService makes the switch input null, which falls to the discard and shows
        /// "-".
        /// </summary>
        private string StatusText => WeightService?.WeightData.LoadcellStatus switch
        {
            LoadcellStatus.Stable => "Stabiel",
            LoadcellStatus.Unstable => "Instabiel",
            LoadcellStatus.Underloaded => "Onderbelast",
            LoadcellStatus.Overloaded => "Overbelast",
            _ => "-"
        };

        /// <summary>
        /// Any status other than Stable or Unstable, including a missing service, maps to "error".
        /// </summary>
        private string StatusClass => WeightService?.WeightData.LoadcellStatus switch
        {
            LoadcellStatus.Stable => "ok",
            LoadcellStatus.Unstable => "warning",
            _ => "error"
        };
        /// <summary>
        /// Detaching from the previous service first stops its OnChange from still holding this
        /// component's handler after a restart replaces it.
        /// </summary>
        private void Subscribe(WeightService service)
        {
            if (WeightService != null)
                WeightService.OnChange -= MarkDirty;

            WeightService = service;
            WeightService.OnChange += MarkDirty;
        }
        
        private void MarkDirty() => _dirty = true;

        private void Refresh()
        {
            if (!_dirty)
                return;

            // The flag is cleared before the render is queued. An event that arrives during the
            // render sets it again and is picked up on the next tick instead of being lost.
            _dirty = false;
            InvokeAsync(() =>
            {
                Entries = Log.Entries;
                StateHasChanged();
            });
        }

        /// <summary>
        /// The caller's mutation runs before the settings are sent through the mediator.
        /// SettingsChanged stays true until a successful Restart clears it.
        /// </summary>
        private async Task Save(Action change)
        {
            change();
            SettingsChanged = true;
            await Mediator.Send(new UpdateDeviceSettings(DeviceSettings));
        }

        private async Task SetAutomatic(bool automatic)
        {
            if (automatic)
            {
                await Save(() => DeviceSettings.JidaBoardName = string.Empty);
                return;
            }

            // Uc is null if the service is not registered. A null, empty or "?" board name falls
            // back to the locator's default.
            string name = Uc?.BoardName;
            if (string.IsNullOrEmpty(name) || name == "?")
                name = JidaBoardLocator.DefaultBoardName;

            await Save(() => DeviceSettings.JidaBoardName = name);
        }

        private async Task EditBoardName()
        {
            if (Modal is null)
                return;

            BeepService.KeyBeep();

            ModalParameters parameters = new();
            parameters.Add("StringValue", DeviceSettings.JidaBoardName);
            parameters.Add("Title", "JIDA-board");
            parameters.Add("AutoCapitalize", false);

            ModalResult result = await Modal.Show<InputKeyboard>(null, parameters,
                new ModalOptions
                {
                    DisableBackgroundCancel = true,
                    HideHeader = true,
                    Class = "search-modal",
                    Position = ModalPosition.Middle
                }).Result;

            // A cancelled modal, a non-string result or blank text leaves the setting unchanged.
            if (result.Cancelled || result.Data is not string value || string.IsNullOrWhiteSpace(value))
                return;

            // Stored trimmed and upper-cased, so " abc1 " becomes "ABC1".
            await Save(() => DeviceSettings.JidaBoardName = value.Trim().ToUpperInvariant());
        }

        private async Task Restart()
        {
            if (IsBusy)
                return;

            BeepService.KeyBeep();
            // The busy flag is rendered before the await, and it also makes a second tap return
            // early.
            IsBusy = true;
            StateHasChanged();

            try
            {
                // Runs on the thread pool so the restart does not block the UI.
                WeightService restarted = await Task.Run(() => WeightFactory.RestartWeightService());
                Subscribe(restarted);
                SettingsChanged = false;
            }
            catch (Exception ex)
            {
                // On failure the previous service stays subscribed and SettingsChanged keeps its
                // value.
                Log.Error("Herstarten mislukt: " + ex.Message);
            }
            finally
            {
                IsBusy = false;
                Entries = Log.Entries;
            }
        }

        private async Task ScanBoards()
        {
            if (IsBusy)
                return;

            BeepService.KeyBeep();
            IsBusy = true;
            StateHasChanged();

            try
            {
                // There is no catch here. A scan exception propagates to the caller after finally
                // has reset IsBusy.
                IReadOnlyList<string> found = await Task.Run(() => JidaBoardLocator.Scan(Log));
                Log.Add(found.Count > 0
                    ? $"Scan klaar: {string.Join(", ", found)}"
                    : "Scan klaar: geen boards gevonden");
            }
            finally
            {
                IsBusy = false;
                Entries = Log.Entries;
            }
        }

        private void SetNull()
        {
            BeepService.KeyBeep();
            WeightService?.SetNull();
        }

        private void SetTarra()
        {
            BeepService.KeyBeep();
            WeightService?.SetTarra();
        }

        private void SetRawData(bool value)
        {
            Log.LogRawData = value;
            Log.Add(value ? "Ruwe data loggen aan" : "Ruwe data loggen uit");
        }

        private async Task CopyLog()
        {
            BeepService.KeyBeep();

            // Lines are copied in the reverse of the log's stored order.
            var lines = Log.Entries.Reverse().Select(e => e.ToString());
            try
            {
                await JS.InvokeVoidAsync("navigator.clipboard.writeText", string.Join(Environment.NewLine, lines));
                Copied = true;
            }
            catch (Exception ex)
            {
                Log.Error("Kopiëren mislukt: " + ex.Message);
            }
        }

        private void ClearLog()
        {
            BeepService.KeyBeep();
            Log.Clear();
            Entries = Log.Entries;
            // Resets the copied indicator because the copied content no longer matches the empty
            // log.
            Copied = false;
        }

        public void Dispose()
        {
            _refreshTimer?.Dispose();
            Log.Changed -= MarkDirty;

            if (WeightService != null)
                WeightService.OnChange -= MarkDirty;
        }
    }
}
