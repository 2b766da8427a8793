/*
 * Prints batch stickers for one production. It reads the production, and its recipe when it has
 * one, from the telsafen database, then turns name, batch number, date and weight into
 * LabelData. The layout is the recipe's label template from the local SQLite database, or the
 * built-in BatchStickerLayout when there is none. The first DeviceSettings row supplies the print
 * offsets. The generated images are repeated Quantity times and sent to the printer in one call.
 * It returns false, and prints nothing, when the production does not exist.
 */
using Minoza.Scale.Core;
using Minoza.Scale.Data;
using Minoza.Scale.Shared.Infrastructure;
using MediatR;
using SQLite;
using Dommel;

namespace Minoza.Scale.Shared.Components.Butcher.Recipe.Production;

/// <summary>
/// Prints a traceability label for a production, holding the batch number, with an
/// optional weight - Quantity copies of the same label.
/// </summary>
public record PrintProductionLabel(int RecipeProductionId, int Quantity): IRequest<bool>;

/// <summary>
/// Needs the telsafen connection for production data and the local SQLite database for
/// templates and device settings.
/// </summary>
public class PrintProductionLabelHandler : IRequestHandler<PrintProductionLabel, bool>
{
    private readonly IDbConnectionFactory _dbConnectionFactory;
    private readonly IPrinterService _printerService;
    private readonly LabelService _labelService;
    
    public PrintProductionLabelHandler(
        IDbConnectionFactory dbConnectionFactory,
        IPrinterService printerService,
        LabelService labelService)
    {
        _dbConnectionFactory = dbConnectionFactory;
        _printerService = printerService;
        _labelService = labelService;
    }
    
    public async Task<bool> Handle(PrintProductionLabel request, CancellationToken cancellationToken)
    {
        // Stays null when the production has no recipe, so the default layout is used.
        Data.Recipe recipe = null;
        RecipeProduction production;
        // The label describes the production - name, batch number, production date and
        // time, total weight - whatever the labels template then shows of it.
        using (var con = await _dbConnectionFactory.CreateTelsaFenConnectionAsync())
        {
            // The result can be null; the ?. below keeps a missing production from failing here,
            // and the null check after the connection is disposed returns false.
            production = await con.GetAsync<RecipeProduction>(request.RecipeProductionId);

            if (production?.RecipeId != null)
            {
                // Safe to unwrap because the check above already proved RecipeId has a value.
                recipe = await con.GetAsync<Data.Recipe>(production.RecipeId.GetValueOrDefault());
            }
        }

        if (production is null)
        {
            return false;
        }

        var labelData = new LabelData
        {
            Production = new ProductionData
            {
                BatchNumber = production.BatchNumber,
                Name = production.Name,
                // DateFinished lands once the production is completed; fall back to now
                ProductionDate = production.DateFinished ?? DateTime.Now,
                Weight = production.TotalWeight
            }
        };

        // The batch sticker uses the label template linked to the recipe (assigned in
        // the Manager). Labels are local, sqlite only.
        var localDb = await _dbConnectionFactory.GetLocalDbAsync();

        // A null LabelId, from no recipe or no assigned template, makes GetTemplateAsync return
        // null at once.
        var template = await GetTemplateAsync(localDb, recipe?.LabelId);
        
        var label = template ?? BatchStickerLayout.Create();
        // Without a settings row, both offsets fall back to 0.
        var settings = await localDb.Table<DeviceSettings>().FirstOrDefaultAsync();
        
        var labelSettings = new LabelSettings
        {
            LeftOffset = settings?.LeftOffset ?? 0,
            TopOffset = settings?.TopOffset ?? 0
        };
                
        // Produces a collection of images for one copy of the label.
        var data = _labelService.GenerateLabel(
            label,
            labelData,
            labelSettings,
            true);

        var printList = new List<SixLabors.ImageSharp.Image>();
        
        // Any Quantity of 0 or less still prints one copy. Quantity 3 with two images per label
        // gives six entries in the order A, B, A, B, A, B.
        for (var i = 0; i < Math.Max(request.Quantity, 1); i++)
        {
            printList.AddRange(data);
        }

        // The whole list goes to the printer in a single call after all copies are built.
        await _printerService.PrintLabelListAsync(printList);
        
        return true;
    }
    
    /// <summary>
    /// Returns null for a null id or a missing label row. Otherwise it fills the label's Items with
    /// a second query on LabelId, because the label row is read on its own without them.
    /// </summary>
    private static async Task<Data.Label?> GetTemplateAsync(SQLiteAsyncConnection localDb, int? labelId)
    {
        if (labelId is null) return null;

        var label = await localDb.Table<Data.Label>()
            .FirstOrDefaultAsync(l => l.Id == labelId);
        if (label is null) return null;

        label.Items = await localDb.Table<LabelItem>()
            .Where(i => i.LabelId == label.Id)
            .ToListAsync();
        return label;
    }
}


/// <summary>
/// Builds the fallback layout, returning a new Label and new items on every call, so a caller's
/// changes never carry over to later prints.
/// </summary>
public static class BatchStickerLayout
{
    /// <summary>
    /// Every text item uses Arial, is marked as a main item and prints one row of at most 40
    /// characters; only content, position, size and
    /// style differ.
    /// </summary>
    private static LabelItem Text(string content, int left, int top, int size, LabelFontStyle style)
        => new LabelItem { Type = ItemType.Text, Content = content, Left = left, Top = top, Font = "Arial", FontSize = size, FontStyle = style, IsMainItem = true, MaxChars = 40, MaxRows = 1, RowHeight = size + 6 };

    /// <summary>The default batch label, used when the recipe has no label template.</summary>
    public static Data.Label Create()
    {
        // What the batch label holds, at 432x270:
        //  • Recipe name - what this batch is
        //  • Batch, Code128 of the batch number - trace the goods through slicing/packing
        //  • Large batch number - readable without scanning
        //  • Production date and time, batch weight
        return new Data.Label
        {
            Description = "Batch sticker",
            Width = 432,
            Height = 270,
            Items = new List<LabelItem>
            {
                Text("[PRODUCTION_NAME]", 10, 8, 28, LabelFontStyle.Bold),
                Text("Batch", 10, 55, 20, LabelFontStyle.Regular),
                Text("[PRODUCTION_BATCH]", 10, 78, 42, LabelFontStyle.Bold),
                new LabelItem
                {
                    Type = ItemType.Code128Barcode,
                    Content = "[PRODUCTION_BATCH]",
                    Left = 302, Top = 55, Width = 120, Height = 120,
                    IsMainItem = true
                },
                Text("Gemaakt op", 10, 140, 20, LabelFontStyle.Regular),
                Text("[PRODUCTION_DATE] [PRODUCTION_TIME]", 10, 165, 28, LabelFontStyle.Bold),
                Text("Batchgewicht: [PRODUCTION_WEIGHT]", 10, 215, 20, LabelFontStyle.Regular)
            }
        };
    }
}
