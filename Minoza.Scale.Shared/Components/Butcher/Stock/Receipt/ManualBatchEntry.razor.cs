/*
 * Records a manually entered supplier batch for stock receipt. Choice options are loaded through a
 * mediator request at startup. The user then picks a product and a slaughter date and types EG
 * numbers and a batch number on a modal keyboard, and every edit writes into one ManualBatch
 * instance. Saving sends that batch in a create request and passes the new id to OnSaved. On
 * failure it beeps, shows an error toast and leaves the entries as they were.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Components.Shared.Keyboard;
using MediatR;
using Microsoft.AspNetCore.Components;
using Slagerij.Core.Data.Models;
using System;
using System.Threading.Tasks;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Receipt
{
    public partial class ManualBatchEntry : ComponentBase
    {
        /// <summary>
        /// Null until the request in OnInitializedAsync completes.
        /// </summary>
        private ManualBatchOptions? _options;
        /// <summary>
        /// The reference never changes, and this same object is handed to the create request.
        /// </summary>
        private readonly ManualBatch _batch = new();

        /// <summary>
        /// Kept beside _batch.ProductId because IsComplete checks this object, not the id.
        /// </summary>
        private Product? _product;
        /// <summary>
        /// The picker callbacks clear their own flag whether or not a value was chosen.
        /// </summary>
        private bool _chooseProduct;
        private bool _chooseDate;
        private bool _saving;

        [CascadingParameter]
        public IModalService? Modal { get; set; }

        [Parameter]
        public EventCallback<int> OnSaved { get; set; }

        [Parameter]
        public EventCallback OnCancel { get; set; }

        private static readonly string[] CountryCodes = { "NL", "BE", "DE", "FR", "IE", "PL", "DK", "ES", "GB" };

        /// <summary>
        /// Each entry pairs a label with a getter and setter for one country field, so one loop can
        /// edit all four.
        /// </summary>
        private static readonly (string Label, Func<ManualBatch, string?> Get, Action<ManualBatch, string?> Set)[] Countries =
        {
            ("Geboren in", b => b.CountryBorn, (b, v) => b.CountryBorn = v),
            ("Gemest in", b => b.CountryRaised, (b, v) => b.CountryRaised = v),
            ("Geslacht in", b => b.CountrySlaughtered, (b, v) => b.CountrySlaughtered = v),
            ("Uitgesneden in", b => b.CountryCut, (b, v) => b.CountryCut = v)
        };

        /// <summary>
        /// SupplierId 3 with AnimalTypeId 0 gives false; slaughter date and EG numbers are not
        /// required.
        /// </summary>
        private bool IsComplete => _batch.SupplierId > 0
                                   && _batch.AnimalTypeId > 0
                                   && _product != null
                                   && !string.IsNullOrWhiteSpace(_batch.SupplierBatchNumber);

        protected override async Task OnInitializedAsync()
        {
            _options = await Mediator.Send(new GetManualBatchOptionsRequest());
        }

        private void ProductChosen(Product? product)
        {
            _chooseProduct = false;
            // A null product, as when the picker is dismissed, keeps the earlier choice.
            if (product != null)
            {
                _product = product;
                _batch.ProductId = product.Id;
            }
        }

        private void DateChosen(EventArgsDateInputSelector? args)
        {
            _chooseDate = false;
            // With no selected date the earlier slaughter date stays.
            if (args?.SelectedDateTime != null)
            {
                _batch.SlaughterDate = args.SelectedDateTime.Value;
            }
        }

        private async Task EditSlaughterhouseEgAsync() =>
            await EditTextAsync(_batch.SlaughterhouseEgNumber, "EG-nummer slachterij", v => _batch.SlaughterhouseEgNumber = v);

        private async Task EditCuttingPlantEgAsync() =>
            await EditTextAsync(_batch.CuttingPlantEgNumber, "EG-nummer uitsnijderij", v => _batch.CuttingPlantEgNumber = v);

        private async Task EditBatchNumberAsync() =>
            await EditTextAsync(_batch.SupplierBatchNumber, "Batchnummer leverancier", v => _batch.SupplierBatchNumber = v);

        /// <summary>
        /// Throws if no modal service is cascaded, because of the null-forgiving access below.
        /// </summary>
        private async Task EditTextAsync(string? value, string title, Action<string> setValue)
        {
            BeepService.KeyBeep();
            var parameters = new ModalParameters();
            parameters.Add("StringValue", value);
            parameters.Add("Title", title);
            parameters.Add("AutoCapitalize", false);
            var modal = Modal!.Show<InputKeyboard>(null, parameters, new ModalOptions
            {
                DisableBackgroundCancel = true,
                HideHeader = true,
                Class = "search-modal",
                Position = ModalPosition.TopLeft
            });
            var result = await modal.Result;
            // Only a string from a non-cancelled modal is stored, trimmed and upper-cased, so "
            // ab12 " becomes "AB12".
            if (!result.Cancelled && result.Data is string text)
            {
                setValue(text.Trim().ToUpperInvariant());
            }
        }

        private async Task SaveAsync()
        {
            _saving = true;
            try
            {
                var id = await Mediator.Send(new CreateManualBatchRequest(_batch));
                AlertService.ShowToast($"Batch {_batch.SupplierBatchNumber} opgeslagen", ToastLevel.Success);
                await OnSaved.InvokeAsync(id);
            }
            catch (Exception e)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast($"Opslaan mislukt: {e.Message}", ToastLevel.Error);
            }
            finally
            {
                // Cleared in finally so a failed save does not leave the form marked as saving.
                _saving = false;
            }
        }
    }
}
