/*
 * Lets staff build a mixed product from scanned stock pieces. The page takes over the scanner,
 * checks each scanned piece through a MediatR lookup and collects it in a list, while a weight
 * service pushes live readings into the display. Saving reads the scale again and sends the chosen
 * product, the source piece ids, the weight and the destination in one CreateMixRequest; a label
 * is printed only when the new piece goes to the cold store. The scanner take-over and the weight
 * event subscription are created in OnInitialized and must be released in Dispose.
 */
using Minoza.Scale.Hardware.Loadcell;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Utils;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using Slagerij.Core.Data.Models;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Mix
{
    /// <summary>
    /// Mix a new product out of one or more existing stock pieces (e.g. rundergehakt).
    /// The sources are scanned one by one.
    /// </summary>
    [Layout(typeof(Layout.StockLayout))]
    [Route("/butcher/stock/mengen")]
    public partial class Mix : ComponentBase, IDisposable
    {
        [Inject] private IDbConnectionFactory DbConnectionFactory { get; set; }

        [Inject] private Shared.ScanService ScanService { get; set; }

        [Inject] private Shared.AlertService AlertService { get; set; }

        [Inject] private WeightFactory WeightFactory { get; set; }
        [Inject] private IMediator Mediator { get; set; }

        /// <summary>
        /// Pieces accepted so far, in scan order; the scan check keeps each piece id in here at
        /// most once, and the list is emptied only after a successful save.
        /// </summary>
        private readonly List<Voorraad> _sources = new();

        private Product? _product;

        private WeightData _weight = new();

        /// <summary>
        /// Destination of the mix; it defaults to the labelled cold store and is kept after a save,
        /// so consecutive mixes go to the same place until staff switch.
        /// </summary>
        private VoorraadStatus _target = VoorraadStatus.MetEtiket;

        private IDisposable _scanTakeOver;
        private WeightService _weightService;

        private bool _chooseProduct;
        private bool _busy;

        protected override void OnInitialized()
        {
            _weightService = WeightFactory.GetWeightService();
            _weightService.OnChange += OnWeightChanged;

            // Reads the current value once so the weight card shows a reading before the first
            // change event arrives.
            _weight = _weightService.GetSerialValue();
            _scanTakeOver = ScanService.TakeOver(OnScanAsync);
        }

        private void ProductChosen(Product? product)
        {
            _chooseProduct = false;
            if (product is not null)
            {
                _product = product;
            }
        }

        /// <summary>
        /// Returns false only for barcodes that are not exactly 10 characters; any 10-character
        /// barcode counts as handled and returns true, even when the piece is then rejected with a
        /// warning.
        /// </summary>
        private async Task<bool> OnScanAsync(string barcode)
        {
            if (barcode.Length != 10)
            {
                // Not a butcher piece barcode; leave it for someone else.
                return false;
            }

            // Runs on the component's dispatcher because the scan callback may arrive outside the
            // render context, and StateHasChanged must be called there.
            await InvokeAsync(async () =>
            {
                var piece = await Mediator.Send(new GetMixSourceRequest(barcode));

                // Checks run in order and only the first failing one is reported: not found,
                // already in the list, status other than cold store or counter, then past its
                // best-before date.
                var problem = piece is null
                    ? $"Geen stuk gevonden met barcode {barcode}"
                    : _sources.Any(i => i.Id == piece.Id) ? $"Stuk {piece.Id} is al gescand"
                    : piece.Status != VoorraadStatus.MetEtiket
                      && piece.Status != VoorraadStatus.Toonbank
                        ? $"Stuk {piece.Id} is niet meer op voorraad ({piece.Status})"
                    : PieceShelfLife.IsExpired(piece) ? $"Stuk {piece.Id} is over de datum (THT {piece.Tht:dd-MM-yyyy})" : null;

                if (problem is not null)
                {
                    BeepService.ErrorBeep();
                    AlertService.ShowToast(problem, Shared.ToastLevel.Warning);
                    return;
                }

                BeepService.KeyBeep();
                _sources.Add(piece);
                StateHasChanged();
            });

            return true;
        }

        /// <summary>
        /// _product is non-null here because the save button stays disabled until a product is
        /// chosen and at least one source is scanned.
        /// </summary>
        private async Task SaveAsync()
        {
            // Reads the scale again instead of trusting the displayed _weight, so a reading that
            // changed since the last render is caught; a zero or negative weight is reported
            // before instability.
            var weight = _weightService.GetSerialValue();
            if (weight.LoadcellStatus != LoadcellStatus.Stable || weight.Weight <= 0)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast(weight.Weight <= 0 ? "Leg het gehakt op de weegschaal" : "Wacht tot het gewicht stabiel is", Shared.ToastLevel.Warning);
                return;
            }

            // _busy disables the save button and shows a spinner, so a second tap cannot submit
            // the same sources twice while the request runs.
            _busy = true;
            try
            {
                var mix = await Mediator.Send(new CreateMixRequest(_product!.Id,
                    _sources.Select(i => i.Id).ToList(), weight.Weight, _target));

                // Only cold-store mixes get a printed label; counter mixes are just saved and
                // announced.
                if (mix.Status == VoorraadStatus.MetEtiket)
                {
                    var label = new Infrastructure.PrintLabelRequest
                    {
                        Weight = mix.Gewicht,
                        Product = new Data.Product
                        {
                            Name = _product.Naam,
                            Ingredients = _product.Ingredienten,
                            PluCode = _product.StoreWorldNumber ?? 0
                        },
                        BacthData = BatchLabels.Create(mix.Batch, mix.Id, _product.Id,
                            await BatchLabels.GetOwnEgNumberAsync(DbConnectionFactory)),
                        BestBeforeDate = mix.Tht,
                        LabelId = 7
                    };

                    // The print request runs on a thread-pool thread and is awaited, so a printing
                    // failure also lands in the catch below, after the mix is already created.
                    await Task.Run(() => Mediator.Send(label));
                }

                AlertService.ShowToast($"{_product.Naam} {mix.Gewicht:0.000} kg opgeslagen"
                                 + (mix.Status == VoorraadStatus.Toonbank ? " in de toonbank" : ""),
                    Shared.ToastLevel.Success);

                // Clearing only on success leaves the scanned pieces in place after a failure so
                // staff can retry; the chosen product is kept for the next mix.
                _sources.Clear();
            }
            catch (Exception ex)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast("Opslaan mislukt: " + ex.Message, Shared.ToastLevel.Error);
            }
            finally
            {
                _busy = false;
            }
        }

        private void OnWeightChanged()
        {
            // The weight service raises OnChange from its own context, so the update is moved onto
            // the component dispatcher before re-rendering.
            InvokeAsync(() =>
            {
                _weight = _weightService.GetSerialValue();
                StateHasChanged();
            });
        }

        /// <summary>
        /// Releasing the scan take-over returns scans to other listeners, and unsubscribing stops
        /// the weight service from calling into this component after it leaves the page.
        /// </summary>
        public void Dispose()
        {
            _scanTakeOver?.Dispose();

            if (_weightService is not null)
            {
                _weightService.OnChange -= OnWeightChanged;
            }
        }
    }
}
