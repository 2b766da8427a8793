/*
 * Modal editor for one packing-slip row: the user picks a product, sets a count or takes a weight
 * from the scale, links the row to a stock batch or a scanned piece, prints labels, and then saves
 * or deletes the row. On start it subscribes to the weight service's change event and takes over
 * the barcode scanner, and Dispose undoes both, so the two must stay paired. Row edits are written
 * straight into the PakbonRegel parameter, and Save and Delete hand that same object back through
 * the modal result, while Close returns a cancel result. BuildRenderTree builds the markup by
 * hand, and boolean flags decide which overlay (keypad, date picker or product search) is drawn
 * above the main editor.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Dommel;
using Minoza.Scale.Shared.Components.Layout;
using Minoza.Scale.Shared.Components.Shared;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Slagerij.Core.Data.Models;
using System.Diagnostics.CodeAnalysis;

namespace Minoza.Scale.Shared.Components.Butcher.Stock.Order.Packingslip;


/*
 * Asynchrone methodes zijn verplicht bij het openen van een database connectie of wanneer methode lang blijft lopen.
 * In dat laatste geval moet InvokeAsync gebruikt worden voor de Input eventhandlers zoals:
 *
 *      <input @oninput=@(_ => InvokeAsync(AsyncMethod)) />
 */

[Layout(typeof(MainLayout))]
public class EditRowModal : ComponentBase, IDisposable
{
    /// <summary>
    /// Supplied by the surrounding modal and used to close this editor; every close call is
    /// null-conditional, so a missing instance skips the close.
    /// </summary>
    [CascadingParameter] public BlazoredModalInstance ModalInstance { get; set; }
    /// <summary>
    /// Used only by Delete, to open the confirmation dialog on top of this one.
    /// </summary>
    [CascadingParameter] public IModalService Modal { get; set; }
    [Inject] AlertService AlertService { get; set; }
    [Inject] ScanService ScanService { get; set; }
    [Inject] IDbConnectionFactory DbConnectionFactory { get; set; }
    [Inject] WeightFactory WeightFactory { get; set; }
    [Inject] IMediator Mediator { get; set; }

    /// <summary>
    /// The row being edited; handlers change it in place and the same object is returned in the
    /// modal result.
    /// </summary>
    [Parameter] public PakbonRegel PakbonRegel { get; set; } = new();
    /// <summary>
    /// Chooses consumer or horeca price when a product is selected, and is passed on to the product
    /// search.
    /// </summary>
    [Parameter] public bool IsConsumer { get; set; }

    /// <summary>
    /// Handle returned by ScanService.TakeOver; disposing it ends the takeover of scanner input.
    /// </summary>
    private IDisposable? _scanTakeOver;
    /// <summary>
    /// Stock batches of the current product, reloaded whenever a product is set; they are listed
    /// for manual choice while no batch is linked.
    /// </summary>
    private Batch[] Batches { get; set; } = Array.Empty<Batch>();
    private Product[] Products { get; set; } = Array.Empty<Product>();

    private WeightService WeightService { get; set; }
    /// <summary>
    /// Last stored scale reading; its Weight goes onto printed labels.
    /// </summary>
    private WeightData WeightData { get; set; } = new();
    /// <summary>
    /// Label settings kept across prints: the user edits quantity and best-before date, and
    /// PrintLabels fills in the rest on each print.
    /// </summary>
    private PrintLabelRequest LabelRequest { get; set; } = new();

    /// <summary>
    /// Tells SetQuantity which value the shared keypad is editing.
    /// </summary>
    private EditorType QuantityType { get; set; }

    /// <summary>
    /// True while OnInitializedAsync is loading.
    /// </summary>
    public bool _isLoading { get; set; }
    /// <summary>
    /// Each of these flags makes BuildRenderTree draw its matching overlay; handlers set them to
    /// open and clear them to close.
    /// </summary>
    public bool _useQuantityBoard { get; set; }
    public bool _useProductSearcher { get; set; }
    public bool _useDatePicker { get; set; }
    public bool _deleteWarning { get; set; }


    /// <summary>
    /// Scale and scanner are wired up before the first await, so both work while stock is still
    /// loading. For an existing row (ProductId not 0) it loads that product's batches and proposes
    /// a best-before date of now in UTC plus the product's shelf-life days, for example five days
    /// ahead for Houdbaarheid 5.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        _isLoading = true;

        // Gewicht ophalen als component start
        WeightService = WeightFactory.GetWeightService();
        // Must be removed again in Dispose, otherwise the weight service keeps a reference to this
        // closed modal.
        WeightService.OnChange += OnWeightChanged;

        // Take over labelscanner input (never async)
        _scanTakeOver = ScanService.TakeOver(OnScanAsync);

        // Labels default to one copy; the best-before date stays null, shown as a dash, until a
        // product is known.
        LabelRequest = new PrintLabelRequest { LabelQuantity = 1 };

        if (PakbonRegel.ProductId != 0)
        {
            // Uses the row's Product navigation property, so it must be loaded along with
            // ProductId.
            Batches = await Mediator.Send(new GetStockByProductRequest(PakbonRegel.Product));
            LabelRequest.BestBeforeDate = DateTime.UtcNow.AddDays(PakbonRegel.Product.Houdbaarheid);
        }
      
        _isLoading = false;
    }

    /// <summary>
    /// Reads the current serial value and re-renders; the re-render goes through InvokeAsync so it
    /// runs on the renderer's context.
    /// </summary>
    public async Task GetValue()
    {
        WeightData = WeightService.GetSerialValue();
        await InvokeAsync(() => StateHasChanged());
    }

    private async void OnWeightChanged()
    {
        // Refresh vanuit externe thread moet altijd in sync van blazor thread
        await InvokeAsync(GetValue);
    }

    /// <summary>
    /// Undoes both registrations made in OnInitializedAsync; WeightService is assigned there, so
    /// Dispose relies on initialization having run.
    /// </summary>
    public void Dispose()
    {
        WeightService.OnChange -= OnWeightChanged;
        _scanTakeOver?.Dispose();
    }

    /// <summary>
    /// Leaves with a cancelled modal result instead of the edited row.
    /// </summary>
    private void Close()
    {
        BeepService.KeyBeep();
        ModalInstance?.CloseAsync(ModalResult.Cancel());
    }

    /// <summary>
    /// Replaces the stored reading and logs its net weight to the console.
    /// </summary>
    private void SetWeightData(WeightData data)
    {
        Console.WriteLine(data.NettWeight);
        WeightData = data;
    }

    /// <summary>
    /// Copies the scale's current net weight into the row quantity; the display divides Aantal by
    /// 1000 for kilograms, so a net weight of 1250 shows as 1.250 kg.
    /// </summary>
    private void SetPackingslipWeight()
    {
        BeepService.KeyBeep();
        WeightData = WeightService.GetSerialValue();
        Console.WriteLine($"Set Weight {WeightData.NettWeight}");
        PakbonRegel.Aantal = WeightData.NettWeight;
    }

    /// <summary>
    /// Date picker callback: a chosen date becomes the label's best-before date, and a missing one
    /// only gives an error beep; in both cases the picker closes and the view refreshes.
    /// </summary>
    private void SetLabelDate(EventArgsDateInputSelector dateInput)
    {
        if(dateInput?.SelectedDateTime is not null)
            LabelRequest.BestBeforeDate = dateInput.SelectedDateTime.Value;
        else
            BeepService.ErrorBeep();

        _useDatePicker = false;

        StateHasChanged();
    }

    /// <summary>
    /// Links the row to a batch picked from the list without a specific piece; if no piece is
    /// linked, the right column then warns that none was scanned.
    /// </summary>
    private void AddStockToPackingslip(Batch batch)
    {
        PakbonRegel.Batch = batch;
        PakbonRegel.BatchId = batch.Id;

        StateHasChanged();
    }
    /// <summary>
    /// Scanner callback registered through TakeOver. A barcode whose length is not 10 returns false
    /// at once. Otherwise the lookup and all row changes run inside InvokeAsync, and true is
    /// returned after that finishes, whether or not a piece was accepted.
    /// </summary>
    private async Task<bool> OnScanAsync(string barcode)
    {
        if(barcode.Length != 10)
        {
            return false;
        }
        await InvokeAsync(async () =>
        {
            // Looks the piece up by barcode; null means nothing matches, and the row is left
            // unchanged.
            var piece = await Mediator.Send(new GetPieceByBarcodeRequest(barcode));

            if (piece is null)
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast($"Geen stuk gevonden met barcode {barcode}", ToastLevel.Warning);
                return;
            }

            // Pieces on stock or in the inbox are accepted. A piece in any other status is
            // accepted only when it is the piece already linked to this row, so rescanning that
            // piece still works.
            switch (piece.Status)
            {
                case VoorraadStatus.OnStock:
                case VoorraadStatus.Inbox:
                    break;
                default:
                    if (piece.Id != PakbonRegel.VoorrraadRegel?.Id)
                    {
                        BeepService.ErrorBeep();
                        AlertService.ShowToast($"Stuk {piece.Id} is niet meer op voorraad ({piece.Status})", ToastLevel.Warning);
                        return;
                    }
                    break;
            }

            // Expired pieces are rejected even when they are already linked to this row.
            if (PieceShelfLife.IsExpired(piece))
            {
                BeepService.ErrorBeep();
                AlertService.ShowToast($"Stuk {piece.Id} is over de datum (THT {piece.Tht:dd-MM-yyyy})", ToastLevel.Error);
                return;
            }

            // Zet het product indien niet geselecteerd
            if(PakbonRegel.ProductId == 0)
            {
                await SelectProduct(piece.Product);
            }
            else if(PakbonRegel.ProductId != piece.Product.Id)
            {
                AlertService.ShowToast($"Let op: dit stuk is {piece.Product.Naam}", ToastLevel.Warning);
            }

            // The batch always follows the piece, and BatchId becomes null when the piece has no
            // batch.
            PakbonRegel.VoorrraadRegel = piece;
            PakbonRegel.Batch = piece.Batch;
            PakbonRegel.BatchId = piece.Batch?.Id;

            // For weight units the quantity is the piece weight times 1000, for example a 1.25 kg
            // piece gives Aantal 1250; for ST the existing count is kept.
            if (PakbonRegel.Eenheid != "ST")
                PakbonRegel.Aantal = piece.Gewicht * 1000;

            BeepService.KeyBeep();
            StateHasChanged();

        });

        return true;
    }
    /// <summary>
    /// Unlinks piece and batch together, so the right column shows the scan hint and batch list
    /// again.
    /// </summary>
    private void RemoveFromPackingslip()
    {
        PakbonRegel.VoorrraadRegel = null;
        PakbonRegel.Batch = null;
        PakbonRegel.BatchId = null;

        StateHasChanged();
    }

    /// <summary>
    /// Returns the edited row with IsDeleted false through an OK result.
    /// </summary>
    private void Save()
    {
        BeepService.KeyBeep();

        var result = new EditRowModalResult()
        {
            PackingslipRow = PakbonRegel,
            IsDeleted = false
        };

        ModalInstance?.CloseAsync(ModalResult.Ok(result));
    }

    /// <summary>
    /// Asks for confirmation in a nested ConfirmModal. Only a result that is not cancelled and
    /// whose Data is true closes this editor with IsDeleted set; any other answer leaves the editor
    /// open.
    /// </summary>
    private async Task Delete()
    {
        BeepService.KeyBeep();

        var parameters = new ModalParameters();
        parameters.Add("Title", "Product regel verwijderen");
        parameters.Add("Message", "Weet je zeker dat je deze regel wil verwijderen?");

        var resultModal = await Modal?.Show<Shared.ConfirmModal>(null, parameters, new ModalOptions()
        {
            HideHeader = true,
            Class = "order-modal",
            DisableBackgroundCancel = true,
            Position = ModalPosition.Middle

        }).Result;

        // Data is cast to bool, so the confirm dialog must return a bool in its OK result.
        if (!resultModal.Cancelled && (bool)resultModal.Data == true)
        {
            var result = new EditRowModalResult()
            {
                PackingslipRow = PakbonRegel,
                IsDeleted = true
            };

            ModalInstance?.CloseAsync(ModalResult.Ok(result));
        }
    }

    /// <summary>
    /// Builds a print request from the row and sends it; with no product on the row it only gives
    /// an error beep and prints nothing.
    /// </summary>
    private async Task PrintLabels()
    {
        if (PakbonRegel.Product is null)
        {
            BeepService.ErrorBeep();
            return;
        }

        BeepService.KeyBeep();

        LabelRequest.LabelId = 7;
        // Uses the reading last stored in WeightData, not a fresh one from the scale.
        LabelRequest.Weight = WeightData.Weight;
        // Unit follows the row's unit text: ST prints as a count and anything else as weight; a
        // missing StoreWorldNumber gives PLU 0.
        LabelRequest.Product = new Scale.Data.Product
        {
            Name = PakbonRegel.Omschrijving,
            Price = PakbonRegel.Prijs,
            Unit = PakbonRegel.Eenheid == "ST" ? Scale.Data.Unit.Count : Scale.Data.Unit.Weight,
            Ingredients = PakbonRegel.Product.Ingredienten,
            PluCode = PakbonRegel.Product.StoreWorldNumber ?? 0
        };
        // Batch data is added only when a batch is linked, and the piece id is passed as 0 when no
        // piece was scanned. The own EG number is read from the database on each print.
        if (PakbonRegel.Batch is not null)
        {
            var egNr = await BatchLabels.GetOwnEgNumberAsync(DbConnectionFactory);
            LabelRequest.BacthData = BatchLabels.Create(
                PakbonRegel.Batch,
                PakbonRegel.VoorrraadRegel?.Id ?? 0,
                PakbonRegel.Product.Id,
                egNr);
        }

        // The send runs on a thread-pool task; Unwrap makes the await wait for the inner async
        // send to complete, not just for it to start.
        await Task.Factory.StartNew(async () =>
        {
            await Mediator.Send(LabelRequest);
        }).Unwrap();
    }

    private void SearchProduct()
    {
        BeepService.KeyBeep();

        _useProductSearcher = true;
    }

    /// <summary>
    /// Remembers which value the keypad will set, then opens the keypad.
    /// </summary>
    private void OpenQuantity(EditorType editor)
    {
        BeepService.KeyBeep();

        QuantityType = editor;
        _useQuantityBoard = true;
    }

    private void ChangeLabelDate()
    {
        BeepService.KeyBeep();
        _useDatePicker = true;
    }

    /// <summary>
    /// Keypad callback: the entered code goes to the label count or the row quantity, depending on
    /// QuantityType, and then the keypad closes.
    /// </summary>
    private void SetQuantity(KeypadEventArgs args)
    {
        if (QuantityType == EditorType.LabelQuantitu)
        {
            LabelRequest.LabelQuantity = args.Code;
        }

        if (QuantityType == EditorType.PackingslipQuantity)
        {
            PakbonRegel.Aantal = args.Code;
        }

        _useQuantityBoard = false;
    }

    /// <summary>
    /// Product search callback, also called from OnScanAsync. A null product only closes the
    /// searcher. Otherwise the row takes the product's name, price, unit, ledger and VAT, the batch
    /// list is reloaded, and a new best-before date is proposed from the product's shelf life.
    /// </summary>
    private async Task SelectProduct(Product product)
    {
        if (product is not null)
        {
            PakbonRegel.ProductId = product.Id;
            PakbonRegel.Product = product;
            PakbonRegel.Omschrijving = product.Naam;
            PakbonRegel.Prijs = (IsConsumer) ? product.ConsumentPrijs : product.HorecaPrijs;
            PakbonRegel.Eenheid = product.StandaardEenheid.Naam;
            PakbonRegel.Grootboek = product.Grootboek.Nummer;
            PakbonRegel.Btw = product.Btw.Percentage;

            // Only count rows are reset to 1; weight rows keep their existing Aantal.
            if (PakbonRegel.Eenheid == "ST")
                PakbonRegel.Aantal = 1;

            Batches = await Mediator.Send(new GetStockByProductRequest(PakbonRegel.Product));
            LabelRequest.BestBeforeDate = DateTime.UtcNow.AddDays(product.Houdbaarheid);
        }

        _useProductSearcher = false;

        StateHasChanged();
    }

    /// <summary>
    /// Sequence numbers are fixed constants per source position, which Blazor's render tree diffing
    /// depends on; new elements need numbers not already used in this builder. Child content
    /// lambdas have their own builder, so their numbers start again at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Overlays are emitted before the main editor; clicking the keypad's backdrop closes it
        // without setting a value.
        if (_useQuantityBoard)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "sl-overlay");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _useQuantityBoard = false));
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "floating keypad");
            builder.OpenComponent<Keypad>(5);
            builder.AddAttribute(6, "OnSet", EventCallback.Factory.Create<KeypadEventArgs>(this, SetQuantity));
            // Negative values are offered only for the row quantity, not for the label count.
            builder.AddAttribute(7, "UseMinus", QuantityType == EditorType.PackingslipQuantity);
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (_useDatePicker)
        {
            // This backdrop has no click handler, so the date picker closes only through
            // SetLabelDate.
            builder.AddMarkupContent(8, "<div class=\"sl-overlay\"></div>");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "floating date-picker");
            builder.OpenComponent<DateInputSelector>(11);
            builder.AddAttribute(12, "OnSet", EventCallback.Factory.Create<EventArgsDateInputSelector>(this, SetLabelDate));
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (_useProductSearcher)
        {
            // The searcher stays open until SelectProduct clears the flag.
            builder.OpenComponent<OrderProductSearch>(13);
            builder.AddAttribute(14, "OnSelectedProduct", EventCallback.Factory.Create<Product>(this, SelectProduct));
            builder.AddAttribute(15, "IsConsumer", IsConsumer);
            builder.CloseComponent();
        }

        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "row-editor");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "weight-section");
        builder.OpenComponent<StockWeightSection>(20);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "columns");

        // Linker kolom: product, hoeveelheid en etiket
        builder.OpenElement(23, "div");
        builder.AddAttribute(24, "class", "left");

        builder.OpenComponent<TouchElement>(25);
        builder.AddAttribute(26, "Class", "sl-field product");
        builder.AddAttribute(27, "OnClick", EventCallback.Factory.Create(this, SearchProduct));
        builder.AddAttribute(28, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(0, "<i class=\"fa fa-magnifying-glass\"></i>");
            content.OpenElement(1, "span");
            content.AddAttribute(2, "class", "grow");
            // Shows a prompt until a product description is set.
            content.AddContent(3, PakbonRegel.Omschrijving ?? "Kies product");
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "quantity");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "sl-panel amount");
        builder.OpenElement(33, "span");
        builder.AddAttribute(34, "class", "sl-label");
        // Rows with unit ST show a whole count; other units show Aantal divided by 1000 with three
        // decimals, so 1250 becomes 1.250 kg.
        builder.AddContent(35, PakbonRegel.Eenheid == "ST" ? "Aantal" : "Gewicht");
        builder.CloseElement();
        builder.OpenElement(36, "strong");
        builder.AddContent(37, PakbonRegel.Eenheid == "ST" ? $"{PakbonRegel.Aantal:f0} st" : $"{PakbonRegel.Aantal / 1000:0.000} kg");
        builder.CloseElement();
        builder.CloseElement();

        // Count rows get the keypad, and weight rows instead take the weight straight from the
        // scale.
        if (PakbonRegel.Eenheid == "ST")
        {
            builder.OpenElement(38, "button");
            builder.AddAttribute(39, "class", "touch-btn");
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenQuantity(EditorType.PackingslipQuantity)));
            builder.AddMarkupContent(41, "<i class=\"fa fa-calculator\"></i>");
            builder.AddMarkupContent(42, "<span>Aantal</span>");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(43, "button");
            builder.AddAttribute(44, "class", "touch-btn");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SetPackingslipWeight));
            builder.AddMarkupContent(46, "<i class=\"fa fa-weight-scale\"></i>");
            builder.AddMarkupContent(47, "<span>Neem gewicht</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        // The block with the ordered text and remark appears only when at least one of the two is
        // non-empty.
        if (!string.IsNullOrEmpty(PakbonRegel.Besteld) || !string.IsNullOrEmpty(PakbonRegel.Opmerking))
        {
            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "ordered");
            if (!string.IsNullOrEmpty(PakbonRegel.Besteld))
            {
                builder.OpenElement(50, "span");
                builder.AddMarkupContent(51, "<strong>Besteld:</strong> ");
                builder.AddContent(52, PakbonRegel.Besteld);
                builder.CloseElement();
            }
            if (!string.IsNullOrEmpty(PakbonRegel.Opmerking))
            {
                builder.OpenElement(53, "span");
                builder.AddMarkupContent(54, "<i class=\"fa fa-comment\"></i> ");
                builder.AddContent(55, PakbonRegel.Opmerking);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.OpenElement(56, "div");
        builder.AddAttribute(57, "class", "sl-panel label");
        builder.AddMarkupContent(58, "<span class=\"sl-label\">Etiket</span>");
        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "label-row");

        // Label row: a copy count that opens the keypad, a best-before date that opens the date
        // picker (a dash while unset), and the print button.
        builder.OpenElement(61, "button");
        builder.AddAttribute(62, "class", "sl-field");
        builder.AddAttribute(63, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenQuantity(EditorType.LabelQuantitu)));
        builder.OpenElement(64, "span");
        builder.AddAttribute(65, "class", "grow");
        builder.AddContent(66, LabelRequest.LabelQuantity);
        builder.AddMarkupContent(67, " ×");
        builder.CloseElement();
        builder.AddMarkupContent(68, "<i class=\"fa fa-calculator\"></i>");
        builder.CloseElement();

        builder.OpenElement(69, "button");
        builder.AddAttribute(70, "class", "sl-field");
        builder.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeLabelDate));
        builder.OpenElement(72, "span");
        builder.AddAttribute(73, "class", "grow");
        builder.AddContent(74, "THT ");
        builder.AddContent(75, LabelRequest.BestBeforeDate?.ToString("dd-MM-yyyy") ?? "–");
        builder.CloseElement();
        builder.AddMarkupContent(76, "<i class=\"fa fa-calendar\"></i>");
        builder.CloseElement();

        builder.OpenElement(77, "button");
        builder.AddAttribute(78, "class", "touch-btn gold print");
        builder.AddAttribute(79, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintLabels));
        builder.AddMarkupContent(80, "<i class=\"fa fa-print\"></i>");
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Rechter kolom: herkomst (batch / stuk)
        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "right");
        builder.AddMarkupContent(83, "<span class=\"sl-label\">Herkomst</span>");
        // With a linked batch, the right column shows that batch with an unlink button; otherwise
        // it shows the scan hint and the selectable batch list.
        if (PakbonRegel.Batch is not null)
        {
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "sl-panel linked");
            builder.OpenElement(86, "div");
            builder.AddAttribute(87, "class", "linked-head");
            builder.OpenElement(88, "div");
            builder.AddAttribute(89, "class", "batch-nr");
            // Shows the external batch number when present, else the collective one.
            builder.AddContent(90, string.IsNullOrEmpty(PakbonRegel.Batch.ExternBatchNummer) ? PakbonRegel.Batch.VerzamelBatctNummer : PakbonRegel.Batch.ExternBatchNummer);
            builder.CloseElement();
            builder.OpenElement(91, "button");
            builder.AddAttribute(92, "class", "sl-icon-btn danger");
            builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RemoveFromPackingslip));
            builder.AddMarkupContent(94, "<i class=\"fa fa-times\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(95, "div");
            builder.AddAttribute(96, "class", "batch-meta");
            builder.AddContent(97, PakbonRegel.Batch.Datum.ToString("dd-MM-yyyy"));
            // Here the breed name takes precedence over the supplier, while the batch list below
            // shows the supplier first.
            var origin = PakbonRegel.Batch.Ras?.Naam ?? PakbonRegel.Batch.Leveracier?.Naam;
            if (origin is not null)
            {
                builder.OpenElement(98, "span");
                builder.AddMarkupContent(99, " · ");
                builder.AddContent(100, origin);
                builder.CloseElement();
            }
            builder.CloseElement();

            // Shows the linked piece with its weight in kilograms to three decimals, or a warning
            // when only a batch was chosen.
            if (PakbonRegel.VoorrraadRegel is { } piece)
            {
                builder.OpenElement(101, "div");
                builder.AddAttribute(102, "class", "sl-tag ok piece");
                builder.AddMarkupContent(103, "<i class=\"fa fa-barcode\"></i> Stuk ");
                builder.AddContent(104, piece.Id);
                builder.AddMarkupContent(105, " · ");
                builder.AddContent(106, piece.Gewicht.ToString("0.000"));
                builder.AddContent(107, " kg");
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(108, "<div class=\"sl-tag warn piece\">Batch gekozen, geen stuk gescand</div>");
            }
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(109, "<div class=\"scan-hint\"><i class=\"fa fa-barcode\"></i> Scan het etiket van het stuk. Lukt dat niet, kies dan een batch.</div>");
            builder.OpenElement(110, "div");
            builder.AddAttribute(111, "class", "sl-scroll sl-list batches");
            // Each entry links its batch through AddStockToPackingslip; a foreach variable is
            // fresh per iteration, so each lambda captures its own batch.
            foreach (var batch in Batches)
            {
                builder.OpenComponent<TouchElement>(112);
                builder.AddAttribute(113, "Class", "sl-row flat");
                builder.AddAttribute(114, "OnClick", EventCallback.Factory.Create(this, () => AddStockToPackingslip(batch)));
                builder.AddAttribute(115, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "div");
                    content.AddAttribute(1, "class", "main");
                    content.OpenElement(2, "div");
                    content.AddAttribute(3, "class", "title");
                    content.AddContent(4, string.IsNullOrEmpty(batch.ExternBatchNummer) ? batch.VerzamelBatctNummer : batch.ExternBatchNummer);
                    content.CloseElement();
                    content.OpenElement(5, "div");
                    content.AddAttribute(6, "class", "meta");
                    content.AddContent(7, batch.Datum.ToString("dd-MM-yy"));
                    content.AddMarkupContent(8, " · ");
                    content.AddContent(9, batch.Leveracier?.Naam ?? batch.Ras?.Naam);
                    content.CloseElement();
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(116, "div");
        builder.AddAttribute(117, "class", "footer");
        // A row without a description (no product chosen yet) offers only Back; otherwise Delete
        // and Save are shown.
        if (PakbonRegel.Omschrijving == null)
        {
            builder.OpenElement(118, "button");
            builder.AddAttribute(119, "class", "touch-btn");
            builder.AddAttribute(120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(121, "<i class=\"fa fa-arrow-left\"></i>");
            builder.AddMarkupContent(122, "<span>Terug</span>");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(123, "button");
            builder.AddAttribute(124, "class", "touch-btn danger");
            builder.AddAttribute(125, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
            builder.AddMarkupContent(126, "<i class=\"fa fa-trash\"></i>");
            builder.AddMarkupContent(127, "<span>Verwijderen</span>");
            builder.CloseElement();
            builder.OpenElement(128, "button");
            builder.AddAttribute(129, "class", "touch-btn gold save");
            builder.AddAttribute(130, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddMarkupContent(131, "<i class=\"fa fa-check\"></i>");
            builder.AddMarkupContent(132, "<span>Opslaan</span>");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Selects what SetQuantity writes: the row quantity or the label count.
    /// </summary>
    private enum EditorType
    {
        PackingslipQuantity,
        LabelQuantitu
    }
}
