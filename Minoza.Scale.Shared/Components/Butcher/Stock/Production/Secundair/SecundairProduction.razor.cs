/*
 * Cuts one stock piece, loaded by the route Id, into weighed parts. The operator weighs a part,
 * taps its product tile and picks a storage status in a choice modal, which appends the part to a
 * list and lowers the piece's remaining weight in memory. Scale readings arrive through the
 * WeightService OnChange event, subscribed in OnInitialized and removed in Dispose. Saving runs
 * through UpdateStock, which may first ask about the remainder, then through SaveAsync, which
 * sends list and piece through MediatR, prints a label per returned new piece and navigates back.
 * BuildRenderTree and its helpers write the markup by hand.
 */
using Minoza.Scale.Hardware.Loadcell;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Blazored.Modal;
using Blazored.Modal.Services;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using Minoza.Scale.Shared.Infrastructure.Butcher;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data.Models;
using Product = Slagerij.Core.Data.Models.Product;


namespace Minoza.Scale.Shared.Components.Butcher.Stock.Production.Secundair
{
    [Route("/butcher/stock/secundair/{Id:int}")]
    [Layout(typeof(StockLayout))]
    public class SecundairProduction : ComponentBase, IDisposable
    {
        /// <summary>
        /// Added as a bare attribute to every rendered element and to every inline markup snippet,
        /// so the scoped CSS rules keyed on it apply.
        /// </summary>
        private const string CssScope = "b-qgjw015z8h";

        [Inject]
        private IDbConnectionFactory DbConnectionFactory { get; set; }
        [Inject]
        private AlertService AlertService { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }
        [CascadingParameter] public IModalService Modal { get; set; }
        [Inject] private WeightFactory WeightFactory { get; set; }
        [Inject] private PageStateService PageStateService { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        /// <summary>
        /// Stock piece id from the route; each change reruns OnParametersSetAsync.
        /// </summary>
        [Parameter] public int Id { get; set; }
     
        /// <summary>
        /// Products the piece may be cut into, as returned by GetStockRequest; PagedProducts holds
        /// the slice shown on the current page.
        /// </summary>
        public List<Product> ChildProducts { get; set; } = new List<Product>();
        /// <summary>
        /// The piece being cut. Its Gewicht is lowered and raised as parts are added and removed,
        /// so after loading it holds the weight still to be divided, not the stored weight of the
        /// piece.
        /// </summary>
        public Voorraad Stock { get; set; }
        /// <summary>
        /// Product of the tile last tapped; AddToStockList reads it when the modal reports a status
        /// and clears it after every attempt.
        /// </summary>
        public Product ActiveProduct { get; set; }
        /// <summary>
        /// Latest scale reading, refreshed on every OnChange event and again right before a part is
        /// added.
        /// </summary>
        public WeightData WeightData { get; set; } = new WeightData();

        /// <summary>
        /// Replaced by the rendered modal instance through AddComponentReferenceCapture;
        /// ChooseStockType shows it by setting its _isShowing.
        /// </summary>
        private SecundairChoiceModal ChooseModal { get; set; } = new SecundairChoiceModal();
        private Product[] PagedProducts { get; set; } = Array.Empty<Product>();
        /// <summary>
        /// Parts weighed so far, at most 12, in weighing order; the last entry feeds the duplicate
        /// check.
        /// </summary>
        private List<SecundairStock> AddStockRequests { get; set; } = new();
        private WeightService WeightService { get; set; }
        /// <summary>
        /// Page count, recomputed in HandleProductChangePage; it is at least 1, so with no products
        /// the next button stays disabled.
        /// </summary>
        private int ProductPages { get; set; } = 1; 
        private int ProductPageSize = 14;
        private int ProductPageNumber = 1;
        /// <summary>
        /// Piece weight at load time, shown as the total behind the remainder.
        /// </summary>
        private decimal OriginalStockWeight { get; set; }
        /// <summary>
        /// Running sum of the weights in AddStockRequests, kept in step with Stock.Gewicht by the
        /// add and remove methods.
        /// </summary>
        private decimal TotalStockWeight { get; set; }
        /// <summary>
        /// Set when saving finds more than 150 g left; while it is true, BuildRenderTree adds the
        /// remainder dialog.
        /// </summary>
        private bool _askRemainder;
        /// <summary>
        /// Set while loading; the loader shows only while this is set and Stock is still null.
        /// </summary>
        public bool _isLoading { get; set; }
        protected override void OnInitialized()
        {
            // Subscribed once per component instance and removed in Dispose.
            WeightService = WeightFactory.GetWeightService();
            WeightService.OnChange += OnWeightChanged;
        }
        protected override async Task OnParametersSetAsync()
        {
            _isLoading = true;
            // Records the primair overview route under the Secundair key of the page state
            // service.
            PageStateService.SetProperty("Secundair", "/butcher/stock/primair");
            var response = await Mediator.Send(new GetStockRequest(Id));
            Stock = response.Stock;
            ChildProducts = response.ChildProducts;

            // Only a found piece whose status is Afgeboekt may be cut here. A missing piece or any
            // other status shows a warning and sends the operator back to the primair overview.
            if (response.Stock == null || response.Stock.Status != VoorraadStatus.Afgeboekt)
            {
                AlertService.ShowToast("Dit product is al verwerkt", ToastLevel.Warning);
                NavManager.NavigateTo("/butcher/stock/primair");
                return;
            }

            // Taken before any part changes Stock.Gewicht.
            OriginalStockWeight = Stock.Gewicht;
            // THT signaleren: een verlopen stuk valt extra op.
            if (PieceShelfLife.IsExpired(Stock))
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast($"Let op: dit stuk is over de datum (THT {Stock.Tht:dd-MM-yyyy})", ToastLevel.Error);
            }

            // Builds the first page of product tiles; this also plays a key beep on load.
            HandleProductChangePage(1);
            _isLoading = false;
        }
        /// <summary>
        /// Reads the current scale value and re-renders through InvokeAsync, since it is reached
        /// from the scale event rather than from a UI event.
        /// </summary>
        public async Task GetValue()
        {
            WeightData = WeightService.GetSerialValue();
            await InvokeAsync(() =>
            {
                StateHasChanged();
            });
        }
        /// <summary>
        /// Shows page p of the child products, counting from 1. Example with 30 products and size
        /// 14: page 3 skips 28 and takes 2, and the page count is (30 + 13) / 14 = 3. With no
        /// products it is Math.Max(1, 0) = 1.
        /// </summary>
        private void HandleProductChangePage(int p)
        {
            BeepService.KeyBeep();
            ProductPageNumber = p;
            PagedProducts = ChildProducts.Skip((ProductPageNumber - 1) * ProductPageSize)
                                    .Take(ProductPageSize)
                                    .ToArray();
            ProductPages = Math.Max(1, (ChildProducts.Count() + ProductPageSize - 1) / ProductPageSize);
            StateHasChanged();
        }
        /// <summary>
        /// Tile click handler. It remembers the product and opens the choice modal; the part itself
        /// is added only when the modal reports a status through AddToStockList.
        /// </summary>
        private void ChooseStockType(Product product)
        {
            ChooseModal._isShowing = true;
            ActiveProduct = product;
        }
        /// <summary>
        /// Adds the current scale reading as a part of ActiveProduct with the chosen status, or
        /// rejects it.
        /// </summary>
        private void AddToStockList(VoorraadStatus status)
        {
            // Reads the scale again instead of using WeightData, so the stored weight is the value
            // at the moment of choosing.
            WeightData = WeightService.GetSerialValue();
            // A reading counts only when the loadcell reports Ok, the weight is positive and it is
            // at most 150 g above what is left. Example: with 1.000 kg left, up to 1.150 kg is
            // accepted, after which -0.150 kg remains.
            bool weightStable = WeightData.LoadcellStatus == LoadcellStatus.Ok
                && WeightData.Weight > 0
                && WeightData.Weight <= Stock.Gewicht + 0.150M;

            // Rejects an entry identical to the last one in product, status and weight, as a
            // repeated tap on an unchanged scale would produce.
            bool isDuplicateWeight = AddStockRequests.LastOrDefault() is { } last && last.Product.Id == ActiveProduct?.Id
                                 && last.VoorraadStatus == status && last.Weight == WeightData.Weight;

            // With 12 parts already listed, or on a duplicate, the reading is refused with only an
            // error beep; the toast below appears just for an unstable, zero or too heavy reading.
            if (AddStockRequests.Count < 12 && !isDuplicateWeight && weightStable)
            {
                AddStockRequests.Add(new SecundairStock
                {
                    Batch = Stock.Batch!,
                    Product = ActiveProduct!,
                    Weight = WeightData.Weight,
                    VoorraadStatus = status
                });

                // Moves the weight from the piece's remainder to the running total;
                // RemoveFromStockList undoes exactly this.
                Stock.Gewicht -= WeightData.Weight;
                TotalStockWeight += WeightData.Weight;
                // Cleared so the next reading needs a new tile tap.
                ActiveProduct = null;
                BeepService.KeyBeep();
            }
            else
            {
                ActiveProduct = null;
                BeepService.ErrorBeep();
                // Picks the message by cause: a loadcell status other than Ok means wait,
                // otherwise the weight was zero or too heavy for the remainder.
                if (!weightStable)
                    AlertService.ShowToast(WeightData.LoadcellStatus != LoadcellStatus.Ok ? "Wacht tot het gewicht stabiel is" : "Dit gewicht past niet bij wat er van het stuk over is", ToastLevel.Warning);

            }
        }

        /// <summary>
        /// Undoes one add: returns its weight to the remainder and drops the entry from the list.
        /// </summary>
        private void RemoveFromStockList(SecundairStock item)
        {
            BeepService.KeyBeep();
            Stock.Gewicht += item.Weight;
            TotalStockWeight -= item.Weight;
            AddStockRequests.Remove(item);
        }

        /// <summary>
        /// Save button handler. It refuses an empty list and a remainder below -0.150 kg, which
        /// would mean more was weighed out than the piece held, beyond the tolerance.
        /// </summary>
        private async Task UpdateStock()
        {
            // Example: a 2.000 kg piece cut into 1.200 and 0.900 kg leaves -0.100 kg, which passes
            // this check.
            if (AddStockRequests.Count == 0 || Stock.Gewicht < -0.15M)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast(AddStockRequests.Count == 0 ? "Weeg eerst de nieuwe stukken" : "Er is meer gewogen dan het stuk woog", ToastLevel.Warning);
                return;
            }

            // Loopt het opgesnedene stuk niet precies uit, dan is er nog een rest. Vraag
            // eerst wat daar mee gebeurt: gaat de rest terug de koelcel in, dan weeg je hem
            // als eigen stuk ipv hem als snijverlies weg te boeken.
            if (Stock.Gewicht > 0.150M)
            {
                // Example: 0.400 kg left lands here and asks what to do with the remainder.
                BeepService.KeyBeep();
                // The next render adds the remainder dialog; its buttons either close it or call
                // BookRemainderAsWasteAsync.
                _askRemainder = true;
                return;
            }

            // Reached when the remainder lies between -0.150 and 0.150 kg, such as 0.120 kg, which
            // is saved with the waste flag set without asking.
            await SaveAsync(bookRemainderAsWaste: true);
        }

        /// <summary>
        /// Snijverlies button of the remainder dialog: closes the dialog and saves with the waste
        /// flag.
        /// </summary>
        private async Task BookRemainderAsWasteAsync()
        {
            _askRemainder = false;
            await SaveAsync(bookRemainderAsWaste: true);
        }

        /// <summary>
        /// Sends the parts and the piece in one AddOrUpdateStockRequest and gets back the new
        /// pieces to label. OriginalStock carries the in-memory Stock, whose Gewicht by now holds
        /// the remainder.
        /// </summary>
        private async Task SaveAsync(bool bookRemainderAsWaste)
        {
            Voorraad[] newPieces;
            try
            {
                newPieces = await Mediator.Send(new AddOrUpdateStockRequest
                {
                    StockList = AddStockRequests,
                    OriginalStock = Stock,
                    BookRemainderAsWaste = bookRemainderAsWaste
                });
            }
            catch (Exception ex)
            {
                // On failure the list and the remainder stay as they were, so the operator can
                // retry from the same page.
                BeepService.ErrorBeep();
                AlertService.ShowToast("Opslaan mislukt: " + ex.Message, ToastLevel.Error);
                return;
            }

            // Fetched once and reused for every label in the loop.
            var ownEgNumber = await BatchLabels.GetOwnEgNumberAsync(DbConnectionFactory);

            // Elk nieuw stuk krijgt een eigen etiket.
            foreach (var newPiece in newPieces)
            {
                // PluCode becomes 0 when StoreWorldNumber is null. The batch data combines the new
                // piece's batch, its own id, its product id and the EG number.
                PrintLabelRequest printerRequest = new PrintLabelRequest
                {
                    Weight = newPiece.Gewicht,
                    Product = new Data.Product
                    {
                        Name = newPiece.Product.Naam,
                        Ingredients = newPiece.Product.Ingredienten,
                        PluCode = newPiece.Product.StoreWorldNumber.GetValueOrDefault(),
                    },
                    BacthData = BatchLabels.Create(newPiece.Batch, newPiece.Id, newPiece.Product.Id, ownEgNumber),
                    BestBeforeDate = newPiece.Tht,
                    LabelId = 7,
                };
                // Labels are sent one at a time, each awaited before the next, in the order of the
                // returned pieces.
                await Task.Run(() => Mediator.Send(printerRequest));
            }

            // Singular or plural text is chosen by the number of returned pieces; the page then
            // leaves and the in-memory list goes with it.
            AlertService.ShowToast(newPieces.Length == 1 ? "1 etiket geprint" : $"{newPieces.Length} etiketten geprint", ToastLevel.Success);
            NavManager.NavigateTo("/butcher/stock/primair");
        }

        /// <summary>
        /// Scale event handler; InvokeAsync runs GetValue on the renderer's dispatcher, where
        /// StateHasChanged has to run.
        /// </summary>
        private async void OnWeightChanged()
        {
            await InvokeAsync(GetValue);
        }
        /// <summary>
        /// Removes the handler added in OnInitialized; without this, the WeightService keeps a
        /// reference to this page and keeps calling it.
        /// </summary>
        public void Dispose()
        {
            WeightService.OnChange -= OnWeightChanged;

        }

        /// <summary>
        /// Sequence numbers are fixed literals grouped per method: up to 14 here, the 100s for
        /// products, the 200s for the side panel and the 300s for the dialog. Blazor diffs by them,
        /// so each must stay constant and unique per position, and elements written in a loop reuse
        /// the same numbers on each pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The loader shows only on the first load; when Stock already holds a piece, the page
            // keeps rendering it.
            if (_isLoading && Stock == null)
            {
                builder.OpenComponent<ScaleLoader>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "sl-page column secundair");
            builder.AddAttribute(3, CssScope);

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "weight-section");
            builder.AddAttribute(6, CssScope);
            builder.OpenComponent<StockWeightSection>(7);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "work");
            builder.AddAttribute(10, CssScope);
            RenderProducts(builder);
            RenderSide(builder);
            builder.CloseElement();

            builder.CloseElement();

            // The modal is always rendered; it receives ActiveProduct and calls AddToStockList
            // with the chosen status.
            builder.OpenComponent<SecundairChoiceModal>(11);
            builder.AddAttribute(12, "Product", ActiveProduct);
            builder.AddAttribute(13, "TypeSelected", EventCallback.Factory.Create<VoorraadStatus>(this, AddToStockList));
            // Stores the live modal instance so ChooseStockType can show it.
            builder.AddComponentReferenceCapture(14, value => ChooseModal = (SecundairChoiceModal)value);
            builder.CloseComponent();

            // The dialog is written last, after the page content.
            if (_askRemainder)
            {
                RenderRemainderDialog(builder);
            }
        }

        /// <summary>
        /// Product area: a gold tile for the piece's own product, then the current page of child
        /// product tiles, then the pager.
        /// </summary>
        private void RenderProducts(RenderTreeBuilder builder)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "sl-main");
            builder.AddAttribute(102, CssScope);

            builder.OpenElement(103, "div");
            builder.AddAttribute(104, "class", "sl-tiles products");
            builder.AddAttribute(105, CssScope);

            // Gouden tegel: de rest gaat terug als het oorspronkelijke product.
            builder.OpenComponent<TouchElement>(106);
            builder.AddAttribute(107, "Class", "sl-tile gold");
            // Opens the choice modal for the piece's own product, as any other tile does, so a
            // remainder can be weighed back as its own part.
            builder.AddAttribute(108, "OnClick", EventCallback.Factory.Create(this, () => ChooseStockType(Stock.Product)));
            builder.AddAttribute(109, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(110, $"<i class=\"fa fa-rotate-left\" {CssScope}></i>");
                content.OpenElement(111, "span");
                content.AddAttribute(112, "class", "name");
                content.AddAttribute(113, CssScope);
                content.AddContent(114, Stock.Product.Naam);
                content.CloseElement();
                content.AddMarkupContent(115, $"<span class=\"sub\" {CssScope}>rest terug</span>");
            }));
            builder.CloseComponent();

            // Each tile's lambda captures its own loop product, so a click opens the modal for
            // that product.
            foreach (var product in PagedProducts)
            {
                builder.OpenComponent<TouchElement>(116);
                builder.AddAttribute(117, "Class", "sl-tile");
                builder.AddAttribute(118, "OnClick", EventCallback.Factory.Create(this, () => ChooseStockType(product)));
                builder.AddAttribute(119, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(120, "span");
                    content.AddAttribute(121, "class", "name");
                    content.AddAttribute(122, CssScope);
                    // Shows ProductieNaam when set, otherwise Naam.
                    content.AddContent(123, string.IsNullOrEmpty(product.ProductieNaam) ? product.Naam : product.ProductieNaam);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();

            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "sl-pager");
            builder.AddAttribute(126, CssScope);

            builder.OpenElement(127, "button");
            // The disabled class only changes the styling; the click handler repeats the bound
            // check before changing the page.
            builder.AddAttribute(128, "class", "page-btn " + (ProductPageNumber > 1 ? "" : "disabled"));
            builder.AddAttribute(129, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                if (ProductPageNumber > 1)
                    HandleProductChangePage(ProductPageNumber - 1);
            }));
            builder.AddAttribute(130, CssScope);
            builder.AddMarkupContent(131, $"<i class=\"fa fa-chevron-left\" {CssScope}></i>");
            builder.CloseElement();

            builder.AddMarkupContent(132, $"<span class=\"page-text\" {CssScope}>Weeg een deel en tik aan wat het is</span>");

            builder.OpenElement(133, "button");
            builder.AddAttribute(134, "class", "page-btn " + (ProductPageNumber < ProductPages ? "" : "disabled"));
            builder.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
            {
                // Same guard for the last page.
                if (ProductPageNumber < ProductPages)
                    HandleProductChangePage(ProductPageNumber + 1);
            }));
            builder.AddAttribute(136, CssScope);
            builder.AddMarkupContent(137, $"<i class=\"fa fa-chevron-right\" {CssScope}></i>");
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Side panel: the piece's name, id, batch and best-before date, the remaining weight, the
        /// list of weighed parts and the save button.
        /// </summary>
        private void RenderSide(RenderTreeBuilder builder)
        {
            builder.OpenElement(200, "div");
            builder.AddAttribute(201, "class", "sl-side");
            builder.AddAttribute(202, CssScope);

            builder.OpenElement(203, "div");
            builder.AddAttribute(204, "class", "sl-panel piece");
            builder.AddAttribute(205, CssScope);

            builder.OpenElement(206, "div");
            builder.AddAttribute(207, "class", "piece-name");
            builder.AddAttribute(208, CssScope);
            builder.AddContent(209, Stock.Product.Naam);
            builder.CloseElement();

            builder.OpenElement(210, "div");
            builder.AddAttribute(211, "class", "piece-meta");
            builder.AddAttribute(212, CssScope);
            builder.AddMarkupContent(213, "Stuk ");
            builder.AddContent(214, Stock.Id);
            builder.AddMarkupContent(215, " · batch ");
            // Shows ExternBatchNummer when set, otherwise VerzamelBatctNummer.
            builder.AddContent(216, string.IsNullOrEmpty(Stock.Batch.ExternBatchNummer) ? Stock.Batch.VerzamelBatctNummer : Stock.Batch.ExternBatchNummer);
            // The best-before part is written only when Tht has a value, and gets the expired
            // class when PieceShelfLife reports the piece as expired.
            if (Stock.Tht is DateTime bestBefore)
            {
                builder.OpenElement(217, "span");
                builder.AddAttribute(218, "class", PieceShelfLife.IsExpired(Stock) ? "expired" : "");
                builder.AddAttribute(219, CssScope);
                builder.AddMarkupContent(220, " · THT ");
                builder.AddContent(221, bestBefore.ToString("dd-MM"));
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(222, "div");
            // Marked done within 150 g either way, the same tolerance UpdateStock uses: -0.120 and
            // 0.140 both count as done, 0.200 does not.
            builder.AddAttribute(223, "class", "remaining " + (Math.Abs(Stock.Gewicht) <= 0.150M ? "done" : ""));
            builder.AddAttribute(224, CssScope);
            builder.AddMarkupContent(225, $"<span {CssScope}>Nog te verdelen</span>");
            builder.OpenElement(226, "strong");
            builder.AddAttribute(227, CssScope);
            builder.AddContent(228, Stock.Gewicht.ToString("0.000"));
            builder.AddContent(229, " ");
            builder.OpenElement(230, "small");
            builder.AddAttribute(231, CssScope);
            builder.AddContent(232, "/ ");
            builder.AddContent(233, OriginalStockWeight.ToString("0.000"));
            builder.AddContent(234, " kg");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(235, "div");
            builder.AddAttribute(236, "class", "sl-scroll parts");
            builder.AddAttribute(237, CssScope);
            // Placeholder while the list is empty; the foreach below then writes nothing.
            if (AddStockRequests.Count == 0)
            {
                builder.AddMarkupContent(238, $"<div class=\"no-parts\" {CssScope}>Nog niets gewogen</div>");
            }
            foreach (var newStock in AddStockRequests)
            {
                builder.OpenElement(239, "div");
                builder.AddAttribute(240, "class", "sl-row part");
                builder.AddAttribute(241, CssScope);

                builder.OpenElement(242, "div");
                builder.AddAttribute(243, "class", "main");
                builder.AddAttribute(244, CssScope);

                builder.OpenElement(245, "div");
                builder.AddAttribute(246, "class", "title");
                builder.AddAttribute(247, CssScope);
                builder.AddContent(248, newStock.Product.Naam);
                builder.CloseElement();

                builder.OpenElement(249, "div");
                builder.AddAttribute(250, "class", "meta");
                builder.AddAttribute(251, CssScope);
                // Toonbank gets the counter tag; every other status is shown as Koelcel.
                if (newStock.VoorraadStatus == VoorraadStatus.Toonbank)
                {
                    builder.AddMarkupContent(252, $"<span class=\"sl-tag counter\" {CssScope}>Toonbank</span>");
                }
                else
                {
                    builder.AddMarkupContent(253, $"<span class=\"sl-tag stock\" {CssScope}>Koelcel</span>");
                }
                builder.CloseElement();

                builder.CloseElement();

                builder.OpenElement(254, "span");
                builder.AddAttribute(255, "class", "num");
                builder.AddAttribute(256, CssScope);
                builder.AddContent(257, newStock.Weight.ToString("0.000"));
                builder.CloseElement();

                builder.OpenElement(258, "button");
                builder.AddAttribute(259, "class", "sl-icon-btn danger");
                // Each remove button captures its own entry.
                builder.AddAttribute(260, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveFromStockList(newStock)));
                builder.AddAttribute(261, CssScope);
                builder.AddMarkupContent(262, $"<i class=\"fa fa-times\" {CssScope}></i>");
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(263, "button");
            builder.AddAttribute(264, "class", "touch-btn gold block save");
            // Disabled while nothing is weighed; UpdateStock still checks the same case.
            builder.AddAttribute(265, "disabled", AddStockRequests.Count == 0);
            builder.AddAttribute(266, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateStock));
            builder.AddAttribute(267, CssScope);
            builder.AddMarkupContent(268, $"<i class=\"fa fa-print\" {CssScope}></i>");
            builder.AddMarkupContent(269, $"<span {CssScope}>Opslaan</span>");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Overlay asking what happens with the leftover weight, shown while _askRemainder is true.
        /// </summary>
        private void RenderRemainderDialog(RenderTreeBuilder builder)
        {
            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "sl-overlay");
            builder.AddAttribute(302, CssScope);

            builder.OpenElement(303, "div");
            builder.AddAttribute(304, "class", "sl-dialog");
            builder.AddAttribute(305, CssScope);

            builder.OpenElement(306, "div");
            builder.AddAttribute(307, "class", "modal-head");
            builder.AddAttribute(308, CssScope);
            builder.AddMarkupContent(309, $"<div class=\"modal-icon warning\" {CssScope}><i class=\"fa fa-scale-unbalanced\" {CssScope}></i></div>");
            builder.OpenElement(310, "div");
            builder.AddAttribute(311, CssScope);
            builder.OpenElement(312, "div");
            builder.AddAttribute(313, "class", "modal-title");
            builder.AddAttribute(314, CssScope);
            builder.AddContent(315, "Er is nog ");
            builder.AddContent(316, Stock.Gewicht.ToString("0.000"));
            builder.AddContent(317, " kg over");
            builder.CloseElement();
            builder.OpenElement(318, "div");
            builder.AddAttribute(319, "class", "modal-subtitle");
            builder.AddAttribute(320, CssScope);
            builder.AddContent(321, Stock.Product.Naam);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(322, "p");
            builder.AddAttribute(323, "class", "modal-text");
            builder.AddAttribute(324, CssScope);
            builder.AddMarkupContent(325, "Gaat de rest terug de koelcel in? Weeg hem dan als ");
            builder.OpenElement(326, "strong");
            builder.AddAttribute(327, CssScope);
            builder.AddContent(328, Stock.Product.Naam);
            builder.CloseElement();
            builder.AddMarkupContent(329, " (de gouden tegel), dan krijgt hij een eigen etiket. Anders boek je de rest als snijverlies.");
            builder.CloseElement();

            builder.OpenElement(330, "div");
            builder.AddAttribute(331, "class", "modal-actions");
            builder.AddAttribute(332, CssScope);

            builder.OpenElement(333, "button");
            builder.AddAttribute(334, "class", "touch-btn");
            // Rest wegen only closes the dialog; the operator then weighs the rest with the gold
            // tile and saves again.
            builder.AddAttribute(335, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _askRemainder = false));
            builder.AddAttribute(336, CssScope);
            builder.AddMarkupContent(337, $"<i class=\"fa fa-scale-balanced\" {CssScope}></i>");
            builder.AddMarkupContent(338, $"<span {CssScope}>Rest wegen</span>");
            builder.CloseElement();

            builder.OpenElement(339, "button");
            builder.AddAttribute(340, "class", "touch-btn danger");
            // Snijverlies saves with the remainder booked as waste.
            builder.AddAttribute(341, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BookRemainderAsWasteAsync));
            builder.AddAttribute(342, CssScope);
            builder.AddMarkupContent(343, $"<i class=\"fa fa-trash\" {CssScope}></i>");
            builder.AddMarkupContent(344, $"<span {CssScope}>Snijverlies</span>");
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();

            builder.CloseElement();
        }
    }

}
