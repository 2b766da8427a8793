/*
 * Shows and prints batch labels for one catalog product, optionally linked to a recipe and a
 * source batch taken from the query string. When parameters are set, it looks up the product,
 * picks a shelf life and sets the default copy count and whether to weigh. After the first render,
 * it sends the user to employee selection if no employee is chosen and the catalog has employees.
 * Printing builds a LabelRequest from this state, keeps each successful batch in _printed and
 * reports the outcome in a toast.
 */
using Minoza.Kitchen.Core;
using Minoza.Kitchen.Core.Contracts;
using Minoza.Kitchen.Scale.Components.Shared;
using Minoza.Kitchen.Scale.Services;
using Microsoft.AspNetCore.Components;

namespace Minoza.Kitchen.Scale.Components.Pages;

[Route("/etiket/{ProductId:int}")]
public partial class LabelProduct : LiveComponent
{
    [Parameter]
    public int ProductId { get; set; }

    /// <summary>Recept waarvan dit product het eindproduct is.</summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "recept")]
    public int? RecipeId { get; set; }

    /// <summary>Bron-charge.</summary>
    [Parameter]
    [SupplyParameterFromQuery(Name = "bron")]
    public Guid? SourceBatchId { get; set; }

    [Inject]
    private NavigationManager Navigation { get; set; } = null!;
    [Inject]
    private ToastService Toast { get; set; } = null!;
    [Inject]
    private LabelPrintService Printer { get; set; } = null!;
    [Inject]
    private KitchenSession Session { get; set; } = null!;
    [Inject]
    private KitchenStore Store { get; set; } = null!;

    private ProductDto? _product;
    private ShelfLifeDto? _shelfLife;
    private int _copies = 1;
    private bool _withWeight;
    private bool _busy;
    private bool _showKeypad;

    private readonly List<BatchDto> _printed = new();

    /// <summary>
    /// With weighing on, printing waits until the reading is stable and above zero grams.
    /// </summary>
    private bool WaitingForWeight => _withWeight && (!Weight.IsStable || WeightGrams <= 0);

    /// <summary>
    /// _busy blocks a second print while one is running; a product with no shelf lives leaves
    /// _shelfLife null, so printing stays off.
    /// </summary>
    private bool CanPrint => !_busy && _shelfLife is not null && !WaitingForWeight;

    protected override void OnParametersSet()
    {
        _product = Store.FindProduct(ProductId);
        if (_product is null)
        {
            return;
        }

        var preferred = SourceBatchId is null ? StorageType.Chilled : StorageType.Thawed;
        // Fallback chain: the preferred storage (Thawed when a source batch is given, else
        // Chilled), then Chilled, then any non-Frozen entry, then the first entry; the result is
        // null only for an empty list. Example: with a source batch and only Chilled and Frozen
        // entries, Chilled is chosen.
        _shelfLife = _product.ShelfLives.FirstOrDefault(s => s.Storage == preferred)
                     ?? _product.ShelfLives.FirstOrDefault(s => s.Storage == StorageType.Chilled)
                     ?? _product.ShelfLives.FirstOrDefault(s => s.Storage != StorageType.Frozen)
                     ?? _product.ShelfLives.FirstOrDefault();

        // A DefaultLabelCount of zero or less still gives one copy.
        _copies = Math.Max(1, _product.DefaultLabelCount);
        _withWeight = _product.Weighable;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // Etiketteren hoort bij degene die het gedaan heeft — dus eerst een kok kiezen.
        if (firstRender && Session.Employee is null && Store.Catalog.Employees.Count > 0)
        {
            // The current relative path goes along escaped as "terug", so the employee page
            // receives this page's address.
            var back = Navigation.ToBaseRelativePath(Navigation.Uri);
            Navigation.NavigateTo($"medewerker?terug={Uri.EscapeDataString(back)}");
        }
    }

    private void ConfirmCopies(decimal value)
    {
        // The keypad value is truncated and then clamped: 2.7 gives 2, 0 gives 1 and 80 gives 50.
        _copies = Math.Clamp((int)value, 1, 50);
        _showKeypad = false;
    }

    private async Task PrintAsync()
    {
        // Repeats the CanPrint check, so a call while busy or waiting for weight does nothing.
        if (!CanPrint)
        {
            return;
        }

        _busy = true;
        try
        {
            var result = await Printer.PrintAsync(new LabelRequest
            {
                Product = _product!,
                ShelfLife = _shelfLife!,
                WeightKg = _withWeight ? Weight.Weight : null,
                Copies = _copies,
                Employee = Session.Employee,
                RecipeId = RecipeId,
                SourceBatchId = SourceBatchId,
            });

            if (result.Success)
            {
                _printed.Add(result.Batch);
                Toast.Show($"Etiket geprint · {result.Batch.Code}", ToastKind.Success, 4);
            }
            else
            {
                Toast.Show(PrinterMessages.Describe(result.Status), ToastKind.Error, 6);
            }
        }
        catch (Exception ex)
        {
            // A thrown exception becomes an error toast instead of leaving the handler.
            Toast.Show($"Printen is mislukt: {ex.Message}", ToastKind.Error, 6);
        }
        finally
        {
            // Runs after success, failure or exception, so printing is enabled again.
            _busy = false;
        }
    }
}
