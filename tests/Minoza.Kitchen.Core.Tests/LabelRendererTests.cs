/*
 * Renders a label at the default height and at a taller one, then checks that the name band holds
 * some text without being filled solid, and that ZXing can read a QR code from the whole image
 * that decodes to the batch code.
 */
using Minoza.Kitchen.Core.Labels;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing;

namespace Minoza.Kitchen.Core.Tests;

public class LabelRendererTests
{
    [Theory]
    [InlineData(LabelRenderer.DefaultHeight)] // compact layout
    [InlineData(400)]
    public void Label_shows_text_and_a_QR_code_of_the_batch(int height)
    {
        var content = new LabelContent
        {
            ProductName = "Kippensoep met groenten",
            PreparedAt = new DateTime(2026, 4, 27, 10, 15, 0),
            UseBy = new DateTime(2026, 4, 29, 23, 59, 0),
            ShelfLifeUnit = ShelfLifeUnit.Days,
            Storage = StorageType.Chilled,
            WeightKg = 1.234m,
            EmployeeInitials = "jd",
            BatchCode = BatchCode.FromId(Guid.Parse("6f1c2a3b-0000-4000-8000-000000000001")),
            Allergens = Allergens.Celery | Allergens.Milk,
            MayContain = Allergens.Gluten,
            BusinessName = "Noa. keuken",
            Footer = "Bewaar koel",
        };

        using var label = new LabelRenderer().Render(content, height);

        Assert.Equal(LabelRenderer.Width, label.Width);
        // The product name under the business name, left of the black day box.
        var dark = 0;
        for (var y = 28; y < 60; y++)
            for (var x = 8; x < 300; x++)
                if (label[x, y].R < 128) dark++;
        // The band is 292 × 32 pixels; between 300 and 4800 dark pixels means text is drawn there,
        // but the band is not a solid block.
        Assert.InRange(dark, 300, 300 * 32 / 2);

        // ZXing reads raw RGBA32 bytes, four per pixel, so the image is copied out into that
        // layout.
        var pixels = new byte[label.Width * label.Height * 4];
        label.CopyPixelDataTo(pixels);
        var source = new RGBLuminanceSource(pixels, label.Width, label.Height, RGBLuminanceSource.BitmapFormat.RGBA32);
        var reader = new BarcodeReaderGeneric { Options = { PossibleFormats = [BarcodeFormat.QR_CODE], TryHarder = true } };
        // Decode gives null when no QR code is found, which fails this equality rather than
        // throwing.
        Assert.Equal(content.BatchCode, reader.Decode(source)?.Text);
    }
}
