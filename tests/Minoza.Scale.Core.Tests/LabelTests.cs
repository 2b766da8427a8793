/*
 * Tests ReplaceHelper and LabelService on a fixed product, weight and batch. Render builds a 400 ×
 * 300 label from the given items and requires GenerateLabel to return exactly one image. The tests
 * then count dark pixels in a band or decode a barcode from the raw RGBA bytes with ZXing.
 */
using Minoza.Scale.Core;
using Minoza.Scale.Data;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing;
using ZXing.Common;

namespace Minoza.Scale.Core.Tests;

public class LabelTests
{
    private static LabelData Data() => new()
    {
        Weigth = 1.234m,
        TotalPrice = 12.34m,
        Product = new Product { Name = "Runderlappen", PluCode = 1234, Unit = Unit.Kilogram },
        Production = new ProductionData { BatchNumber = "B2024-17" }
    };

    /// <summary>
    /// Each text item is a main item at left 10 in 24-point Arial, with at most two rows of 40
    /// characters.
    /// </summary>
    private static LabelItem Text(string content, int top, string? condition = null) => new()
    {
        Type = ItemType.Text, Content = content, Condition = condition, Font = "Arial", FontSize = 24,
        Left = 10, Top = top, MaxChars = 40, MaxRows = 2, RowHeight = 30, IsMainItem = true
    };

    private static int DarkPixels(Image<Rgba32> image, Rectangle area)
    {
        var dark = 0;
        for (var y = area.Top; y < area.Bottom; y++)
        for (var x = area.Left; x < area.Right; x++)
            if (image[x, y].R < 128) dark++;
        return dark;
    }

    private static Image<Rgba32> Render(params LabelItem[] items)
    {
        var label = new Label { Width = 400, Height = 300, Items = items.ToList() };
        // Single fails the test if anything other than one image comes back.
        return (Image<Rgba32>)new LabelService().GenerateLabel(label, Data(), null, false).Single();
    }

    [Fact]
    public void ReplaceHelper_fills_the_tags_of_every_item()
    {
        var label = new Label { Items = { Text("[PRODUCT_NAME] [SCALE_WEIGHT] kg", 0), Text("EAN [PRODUCT_EAN] [PRODUCTION_BATCH]", 0) } };

        // Replace returns a filled copy, and the last assertion shows that the source label keeps
        // its tags.
        var filled = ReplaceHelper.Replace(label, Data());

        // The weight is written with three decimals in the current culture, and the expected
        // string is built the same way.
        Assert.Equal($"Runderlappen {1.234m:F3} kg", filled.Items[0].Content);
        Assert.Equal("EAN 251234001234 B2024-17", filled.Items[1].Content);
        Assert.Equal("[PRODUCT_NAME] [SCALE_WEIGHT] kg", label.Items[0].Content);
    }

    [Fact]
    public void GenerateLabel_draws_text_only_where_the_condition_holds()
    {
        using var image = Render(
            Text("[PRODUCT_NAME]", 20, "data.Product.Unit == kg"),
            Text("[PRODUCT_NAME]", 150, "data.Weigth > 5"));

        // The first item's condition holds because the unit is kilogram, so text lands in the band
        // around top 20.
        Assert.True(DarkPixels(image, new Rectangle(0, 10, 400, 60)) > 100);
        // A weight of 1.234 is not above 5, so nothing is drawn in the band around top 150.
        Assert.Equal(0, DarkPixels(image, new Rectangle(0, 140, 400, 100)));
    }

    [Fact]
    public void GenerateLabel_reports_an_item_it_cannot_draw()
    {
        var barcode = new LabelItem { Id = 3, Type = ItemType.Code11, Content = "[PRODUCT_NAME]", Font = "Arial", FontSize = 16, Width = 300, Height = 200, IsMainItem = true };

        // A product name cannot be drawn as this barcode, and the error names the item by its Id.
        var error = Assert.Throws<InvalidOperationException>(() => Render(barcode));

        Assert.Contains("Label item 3", error.Message);
    }

    /// <summary>
    /// The Code11 item reads back as EAN-13, and its decoded text is the 12-digit tag value
    /// followed by its check digit, here 9.
    /// </summary>
    [Theory]
    [InlineData(ItemType.Code11, "[PRODUCT_EAN]", BarcodeFormat.EAN_13, "2512340012349")]
    [InlineData(ItemType.Code128Barcode, "[PRODUCTION_BATCH]", BarcodeFormat.CODE_128, "B2024-17")]
    [InlineData(ItemType.Code2d, "[PRODUCTION_BATCH]", BarcodeFormat.QR_CODE, "B2024-17")]
    public void GenerateLabel_draws_a_barcode_that_decodes_back(ItemType type, string content, BarcodeFormat format, string expected)
    {
        using var image = Render(new LabelItem
        {
            Type = type, Content = content, Font = "Arial", FontSize = 16,
            Left = 40, Top = 40, Width = 300, Height = 200, IsMainItem = true
        });

        var pixels = new byte[image.Width * image.Height * 4];
        image.CopyPixelDataTo(pixels);
        // Only the expected format is searched for, so a code drawn in another symbology would not
        // decode.
        var reader = new BarcodeReaderGeneric { Options = new DecodingOptions { PossibleFormats = new[] { format }, TryHarder = true } };
        var result = reader.Decode(pixels, image.Width, image.Height, RGBLuminanceSource.BitmapFormat.RGBA32);

        Assert.NotNull(result);
        Assert.Equal(expected, result.Text);
    }
}
