/*
 * Renders a kitchen product label into a white Rgba32 image that is 432 px wide, with a height the
 * caller chooses. Render picks one of two size presets by height. It then passes a running y
 * coordinate through the header, the preparation line, the use-by box, storage and weight, and
 * allergens; each step returns the y where the next one starts. Compact layouts put the QR code
 * and batch code in a right-hand column beside storage and allergens. Regular layouts end with a
 * footer that holds the QR code. Every font comes from one family, chosen once at construction.
 */
using QRCoder;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;

namespace Minoza.Kitchen.Core.Labels;

/// <summary>
/// Draws the product label as a bitmap: black on white, 54 mm wide.
/// Below <see cref="CompactBelow"/> pixels of height a compact two-column
/// layout is used.
/// </summary>
public partial class LabelRenderer
{
    public const int Width = 432; // 54 mm at 203 dpi
    public const int DefaultHeight = 272; // 34 mm
    public const int CompactBelow = 340;

    private const int Margin = 8;

    /// <summary>
    /// Size preset for one layout: font sizes, box sizes and line advances in pixels, plus the QR
    /// code's side length. The fields are positional, so the argument order in Regular and Compact
    /// must follow this declaration exactly.
    /// </summary>
    private record Layout(
        bool Compact,
        float BusinessFont, float NameMax, float NameMin,
        float DayBoxWidth, float DayBoxMinHeight, float DayLabelFont, float DayFont, float DayOffset,
        float PreparedFont, float PreparedLine,
        float UseByBox, float UseByLabelFont, float UseByFont,
        float StorageFont, float WeightFont, float StorageLine,
        float AllergenFont, float MayContainFont,
        int QrSize);

    /// <summary>
    /// Used for heights of 340 px and above.
    /// </summary>
    private static readonly Layout Regular = new(false,
        18, 36, 20, 92, 78, 16, 40, 26,
        20, 28,
        50, 18, 32,
        17, 24, 30,
        18, 15, 92);
    /// <summary>
    /// Used below 340 px, which includes the default height of 272.
    /// </summary>
    private static readonly Layout Compact = new(true,
        14, 28, 16, 76, 60, 12, 32, 18,
        17, 23,
        44, 15, 28,
        15, 20, 24,
        15, 12, 74);

    /// <summary>
    /// Names are tried in this order, so earlier entries win when several are installed.
    /// </summary>
    private static readonly string[] PreferredFonts = { "Arial", "Segoe UI", "Liberation Sans", "DejaVu Sans", "Helvetica" };

    private readonly FontFamily _family;

    /// <summary>
    /// Construction throws InvalidOperationException when no system font is installed at all.
    /// </summary>
    public LabelRenderer() => _family = FindFont();

    public Image<Rgba32> Render(LabelContent content, int height = DefaultHeight, Image? logo = null)
    {
        // With the default height of 272, the check 272 < 340 holds, so an unspecified height
        // always gets the compact preset.
        var layout = height < CompactBelow ? Compact : Regular;
        var image = new Image<Rgba32>(Width, height, Color.White);
        image.Mutate(ctx =>
        {
            var y = DrawHeader(ctx, layout, content, logo);
            y = DrawPrepared(ctx, layout, content, y);
            y = DrawUseBy(ctx, layout, content, y);
            if (layout.Compact)
            {
                // Left column: storage, allergens (both can wrap lines).
                // Right column: the QR code with the batch code.
                var columnWidth = Width - 2 * Margin - layout.QrSize - Margin;
                // The QR code is placed at the current y before the text column advances it. The
                // column width is 432 - 16 - 74 - 8 = 334 px, which leaves a margin between the
                // text and the QR.
                DrawCompactQrCode(ctx, layout, content, height, y);
                y = DrawStorageAndWeight(ctx, layout, content, y, columnWidth);
                DrawAllergens(ctx, layout, content, y, columnWidth);
            }
            else
            {
                // Regular layouts use the full inner width, 432 - 16 = 416 px.
                y = DrawStorageAndWeight(ctx, layout, content, y, Width - 2 * Margin);
                y = DrawAllergens(ctx, layout, content, y, Width - 2 * Margin);
                DrawFooter(ctx, layout, content, height, y);
            }
        });
        return image;
    }

    private float DrawHeader(IImageProcessingContext ctx, Layout layout, LabelContent content, Image? logo)
    {
        // The name must stay clear of the day block on the right. For the regular preset this
        // gives 432 - 92 - 16 - 6 = 318 px.
        var nameWidth = Width - layout.DayBoxWidth - 2 * Margin - 6f;
        var y = (float)Margin;
        if (logo is not null)
        {
            // The caller's logo is copied, so resizing and thresholding do not change it.
            using var resized = logo.CloneAs<Rgba32>();
            // The logo takes the place of the business name and is about 1.9 times the business
            // font's height: 34 px regular, 26 px compact.
            var logoHeight = (int)(layout.BusinessFont * 1.9f);
            // Max mode fits the logo inside 140 by logoHeight while keeping its aspect ratio. The
            // threshold then makes it pure black and white.
            resized.Mutate(li => li.Resize(new ResizeOptions { Size = new Size(140, logoHeight), Mode = ResizeMode.Max })
                .BinaryThreshold(0.6f));
            ctx.DrawImage(resized, new Point(Margin, (int)y), 1f);
            y = y + logoHeight + 4;
        }
        else if (!string.IsNullOrWhiteSpace(content.BusinessName))
        {
            y = DrawText(ctx, content.BusinessName, Font(layout.BusinessFont, FontStyle.Bold), Margin, y, nameWidth) + 2;
        }

        // The name gets as much room as it needs: a second line beats
        // running into the side block or falling off the label.
        var size = layout.NameMax;
        Font font;
        FontRectangle measured;
        // The size is decremented before it is measured, so each pass tests the font created just
        // above it. For the regular preset this tries 36, 34 and down to 22. When 22 still wraps
        // past 2.5 line heights, the next pass creates 20, breaks without measuring, and draws at
        // 20, which is NameMin.
        do
        {
            font = Font(size, FontStyle.Bold);
            size -= 2;
            if (size < layout.NameMin) break;
            measured = Measure(content.ProductName, font, nameWidth);
        } while (measured.Height > font.Size * 2.5f);

        y = DrawText(ctx, content.ProductName, font, Margin, y, nameWidth);

        // Black day block on the right of the header with the use-by weekday.
        var dayBoxHeight = MathF.Max(layout.DayBoxMinHeight, y - Margin);
        var dayBoxX = Width - Margin - layout.DayBoxWidth;
        ctx.Fill(Color.Black, new RectangularPolygon(dayBoxX, Margin, layout.DayBoxWidth, dayBoxHeight));
        DrawCentered(ctx, "TGT", Font(layout.DayLabelFont, FontStyle.Bold), Color.White, dayBoxX, Margin + 4, layout.DayBoxWidth);
        // The abbreviated weekday is upper-cased, and any trailing periods are removed.
        var day = content.UseBy.ToString("ddd", ShelfLife.Dutch).ToUpperInvariant().TrimEnd('.');
        DrawCentered(ctx, day, Font(layout.DayFont, FontStyle.Bold), Color.White, dayBoxX, Margin + layout.DayOffset, layout.DayBoxWidth);

        // The separator rule goes below whichever is lower, the header text (plus 5 px in compact)
        // or the day block, with half a margin of space before it.
        y = MathF.Max(y + (layout.Compact ? 5 : 0), Margin + dayBoxHeight) + Margin / 2f;
        ctx.Fill(Color.Black, new RectangularPolygon(Margin, y, Width - 2 * Margin, 2));
        return y + (layout.Compact ? 4 : 6);
    }

    private float DrawPrepared(IImageProcessingContext ctx, Layout layout, LabelContent content, float y)
    {
        var prepared = "Bereid  " + content.PreparedAt.ToString("ddd dd-MM HH:mm", ShelfLife.Dutch);
        DrawText(ctx, prepared, Font(layout.PreparedFont, FontStyle.Regular), Margin, y, Width - 2 * Margin);
        if (!string.IsNullOrWhiteSpace(content.EmployeeInitials))
        {
            var initialsFont = Font(layout.PreparedFont, FontStyle.Bold);
            var text = content.EmployeeInitials.ToUpperInvariant();
            // The initials are measured without wrapping and then right-aligned against the right
            // margin. The extra 4 px of wrap width stops a rounding difference from breaking them
            // onto a second line.
            var textWidth = Measure(text, initialsFont, Width).Width;
            DrawText(ctx, text, initialsFont, Width - Margin - textWidth, y, textWidth + 4);
        }
        // The line advance is fixed, whatever the drawn text's height.
        return y + layout.PreparedLine;
    }

    private float DrawUseBy(IImageProcessingContext ctx, Layout layout, LabelContent content, float y)
    {
        var height = layout.UseByBox;
        // A 3 px stroke is centred on its path, so insetting by 1.5 px keeps the outer edge of the
        // border at the margin.
        ctx.Draw(Color.Black, 3.0f, new RectangularPolygon(Margin + 1.5f, y + 1.5f, Width - 2 * Margin - 3, height - 3f));
        var useBy = ShelfLife.FormatUseBy(content.UseBy, content.ShelfLifeUnit);
        var labelFont = Font(layout.UseByLabelFont, FontStyle.Bold);
        var font = Font(layout.UseByFont, FontStyle.Bold);
        var colW = layout.UseByLabelFont * 3.5f;
        // Both texts are centred vertically, using 1.2 times the font size as the line height. For
        // the regular value: (50 - 32 * 1.2) / 2 = 5.8 px from the top of the box.
        DrawText(ctx, "TGT", labelFont, Margin + 10, y + (height - labelFont.Size * 1.2f) / 2f, colW);
        DrawText(ctx, useBy, font, Margin + 10 + colW, y + (height - font.Size * 1.2f) / 2f, Width - 2 * Margin - colW - 16);
        return y + height + (layout.Compact ? 4 : 6);
    }

    private float DrawStorageAndWeight(IImageProcessingContext ctx, Layout layout, LabelContent content, float y, float width)
    {
        var weightWidth = 0f;
        if (content.WeightKg is decimal weight)
        {
            var font = Font(layout.WeightFont, FontStyle.Bold);
            // The weight always shows three decimals and is right-aligned at the column's right
            // edge.
            var text = weight.ToString("0.000", ShelfLife.Dutch) + " kg";
            weightWidth = Measure(text, font, Width).Width;
            DrawText(ctx, text, font, Margin + width - weightWidth, y, weightWidth + 4);
        }
        var storageFont = Font(layout.StorageFont, FontStyle.Regular);
        // The storage text moves down by half the font-size difference, (24 - 17) / 2 = 3.5 px in
        // the regular preset, to sit level with the weight. Its width leaves room for the weight
        // plus a margin.
        DrawText(ctx, StorageTypeInfo.LabelText(content.Storage), storageFont, Margin, y + (layout.WeightFont - layout.StorageFont) / 2f, width - weightWidth - Margin);
        return y + layout.StorageLine;
    }

    private float DrawAllergens(IImageProcessingContext ctx, Layout layout, LabelContent content, float y, float width)
    {
        var line = content.Allergens == Allergens.None
            ? "Allergenen: geen"
            : "Allergenen: " + AllergenInfo.ToDutchList(content.Allergens, ", ").ToUpperInvariant();
        // The allergen lines may wrap, and each one advances y by its measured height plus 2 px.
        y = DrawText(ctx, line, Font(layout.AllergenFont, FontStyle.Bold), Margin, y, width) + 2;
        if (content.MayContain != Allergens.None)
        {
            var mayContain = "Kan sporen bevatten van: " + AllergenInfo.ToDutchList(content.MayContain, ", ").ToLowerInvariant();
            y = DrawText(ctx, mayContain, Font(layout.MayContainFont, FontStyle.Regular), Margin, y, width) + 2;
        }
        return y + 2;
    }

    /// QR code with the batch code below it, in a column to the right
    /// of the running text.
    private void DrawCompactQrCode(IImageProcessingContext ctx, Layout layout, LabelContent content, int height, float y)
    {
        var qrSize = layout.QrSize;
        var x = Width - Margin - qrSize;
        var codeFont = Font(13, FontStyle.Bold);
        // This moves the QR up when needed, so the code and the 16 px of batch text below it fit
        // on the label. At height 272 the lowest top edge is 272 - 8 - 74 - 16 = 174.
        var qrY = MathF.Min(y, height - Margin - qrSize - 16);
        DrawQrCode(ctx, content.BatchCode, x, (int)qrY, qrSize);
        // The batch code is centred over a span 12 px wider than the QR, 6 px on each side.
        DrawCentered(ctx, content.BatchCode, codeFont, Color.Black, x - 6, qrY + qrSize + 1, qrSize + 12f);
    }

    private void DrawFooter(IImageProcessingContext ctx, Layout layout, LabelContent content, int height, float y)
    {
        var qrSize = layout.QrSize;
        // The QR sits against the bottom margin, but never above the running text. At height 400
        // its top is at least 400 - 8 - 92 = 300.
        var qrY = MathF.Max(y, height - Margin - qrSize);
        // When the text reaches too low for the QR to fit, only the batch code is drawn as text,
        // raised so that it stays on the label.
        if (qrY + qrSize > height)
        {
            DrawText(ctx, content.BatchCode, Font(16, FontStyle.Bold), Margin,
                MathF.Min(y, height - 16 - 6), Width);
            return;
        }
        DrawQrCode(ctx, content.BatchCode, Margin, (int)qrY, qrSize);
        var codeX = Margin + qrSize + 10;
        // The batch code and the optional footer sit to the right of the QR, at fixed offsets from
        // its top.
        DrawText(ctx, content.BatchCode, Font(26, FontStyle.Bold), codeX, qrY + 14, Width - codeX - Margin);
        if (!string.IsNullOrWhiteSpace(content.Footer))
        {
            DrawText(ctx, content.Footer, Font(15, FontStyle.Regular), codeX, qrY + 50, Width - codeX - Margin);
        }
    }

    private static void DrawQrCode(IImageProcessingContext ctx, string text, int x, int y, int size)
    {
        using var generator = new QRCodeGenerator();
        using var data = generator.CreateQrCode(text, QRCodeGenerator.ECCLevel.M);
        var modules = data.ModuleMatrix;
        // The four-module border on each side is skipped, so only the data area is drawn.
        var count = modules.Count - 8; // four modules quiet zone on each side
        // The scale is an integer so that every module gets whole pixels. Example: 25 modules at
        // size 92 give scale 3, a drawn width of 75, and offset 8 to centre it.
        var scale = Math.Max(1, size / count);
        var offset = (size - count * scale) / 2;
        for (var row = 0; row < count; row++)
            for (var col = 0; col < count; col++)
                if (modules[row + 4][col + 4])
                    ctx.Fill(Color.Black, new RectangularPolygon(x + offset + col * scale, y + offset + row * scale, scale, scale));
    }

    /// <returns>The y coordinate just below the drawn text.</returns>
    private static float DrawText(IImageProcessingContext ctx, string text, Font font, float x, float y, float maxWidth)
    {
        var options = new RichTextOptions(font) { Origin = new PointF(x, y), WrappingLength = maxWidth };
        ctx.DrawText(options, text, Color.Black);
        // The text is measured with the same wrapping options that were used to draw it, so the
        // returned y matches what was drawn.
        return y + TextMeasurer.MeasureSize(text, options).Height;
    }

    private static void DrawCentered(IImageProcessingContext ctx, string text, Font font, Color color, float x, float y, float width)
    {
        // The width is measured without wrapping, so text wider than the span extends past both
        // edges evenly.
        var size = TextMeasurer.MeasureSize(text, new TextOptions(font)).Width;
        ctx.DrawText(text, font, color, new PointF(x + (width - size) / 2f, y));
    }

    private static FontRectangle Measure(string text, Font font, float maxWidth) => TextMeasurer.MeasureSize(text, new TextOptions(font) { WrappingLength = maxWidth });

    private static FontFamily FindFont()
    {
        foreach (var name in PreferredFonts)
        {
            if (SystemFonts.TryGet(name, out var family)) return family;
        }
        // When no preferred name is found, the first installed family is used.
        foreach (var family in SystemFonts.Families) return family;
        throw new InvalidOperationException("No fonts installed, labels cannot be drawn");
    }
}
