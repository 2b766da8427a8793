using Minoza.Scale.Data;
using Microsoft.Extensions.DependencyInjection;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using System.Net;
using System.Text.RegularExpressions;
using ZXing;
using ZXing.Common;
using ZXing.ImageSharp;

namespace Minoza.Scale.Core;

public class LabelService
{
    public List<SixLabors.ImageSharp.Image> GenerateLabel(Data.Label label, LabelData labelData, LabelSettings? labelSettings, bool transform)
    {
        int OffsetLeft(int left) => labelSettings == null ? left : left + labelSettings.LeftOffset;
        int OffsetTop(int top) => labelSettings == null ? top : top + labelSettings.TopOffset;

        label = ReplaceHelper.Replace(label, labelData);

        List<SixLabors.ImageSharp.Image> images = new List<SixLabors.ImageSharp.Image>();

        var image = new Image<Rgba32>(label.Width, label.Height, Color.White);

        foreach (var labelItem in label.Items.Where(i => i.IsMainItem))
        {
            var interpreter = new DynamicExpresso.Interpreter().SetVariable("data", labelData).SetVariable("kg", Unit.Kg);
            var meetsCondition = string.IsNullOrEmpty(labelItem.Condition) ? true : (bool)interpreter.Eval(labelItem.Condition);
            if (!meetsCondition) continue;
#pragma warning disable CA1031 // Do not catch general exception types
            try
            {
                if (!SystemFonts.TryGet(labelItem.Font ?? string.Empty, out var family))
                    family = FallbackFontFamily();
                var font = family.CreateFont(labelItem.FontSize, (FontStyle)labelItem.FontStyle);

                int rotation = ((labelItem.Rotation % 360) + 360) % 360;
                int diameter = 2 * Math.Max(label.Width, label.Height);
                using var layer = rotation == 0
                    ? null
                    : new Image<Rgba32>(diameter, diameter, Color.Transparent);

                var surface = layer ?? image;

                switch (labelItem.Type)
                {
                    case ItemType.Logo:
                        var logo = SixLabors.ImageSharp.Image.Load(AppContext.BaseDirectory + "/Assets/logo.bmp");
                        logo.Mutate(x => x.Resize(labelItem.Width, labelItem.Height));
                        surface.Mutate(x => x.DrawImage(logo, new Point(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top)), new GraphicsOptions()));
                        logo.Dispose();
                        break;

                    case ItemType.Rectangle:
                        var rect = new RectangularPolygon(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top), labelItem.Width, labelItem.Height);
                        var pen = Pens.Solid(Color.Black, 3f);
                        surface.Mutate(x => x.Draw(pen, rect));
                        break;

                    case ItemType.Line:
                        var line = new RectangularPolygon(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top), Math.Max(1, labelItem.Width), Math.Max(1, labelItem.Height));
                        surface.Mutate(x => x.Fill(Color.Black, line));
                        break;

                    case ItemType.Code11:
                        GenerateBarcode(surface, BarcodeFormat.EAN_13, labelItem, font, new Point(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top)));
                        break;

                    case ItemType.Code128Barcode:
                        GenerateBarcode(surface, BarcodeFormat.CODE_128, labelItem, font, new Point(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top)));
                        break;

                    case ItemType.QrCode:
                        GenerateBarcode(surface, BarcodeFormat.CODABAR, labelItem, font, new Point(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top)));
                        break;

                    case ItemType.Code2d:
                        var writer = new ZXing.ImageSharp.BarcodeWriter<Rgba32>
                        {
                            Format = BarcodeFormat.QR_CODE,
                            Options = { Margin = 0, Height = labelItem.Height, Width = labelItem.Width }
                        };
                        var qrImg = writer.Write(labelItem.Content!);
                        surface.Mutate(x => x.DrawImage(qrImg, new Point(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top)), new GraphicsOptions()));
                        break;

                    case ItemType.Text:
                        int rowTop = OffsetTop(labelItem.Top);

                        var detectedRows = SplitToLines(ConvertHtmlToPlainText(labelItem.Content!), labelItem.MaxChars).ToArray();
                        if (detectedRows.Length > labelItem.MaxRows)
                        {
                            var alternativeItem = label.Items.FirstOrDefault(i => i.Id == labelItem.AlternativeLabelItem);
                            if (alternativeItem != null)
                                surface.Mutate(x => x.DrawText(alternativeItem.Content!, family.CreateFont(alternativeItem.FontSize, (FontStyle)labelItem.FontStyle), Color.Black, new PointF(OffsetLeft(alternativeItem.Left), OffsetTop(alternativeItem.Top))));
                        }
                        else
                        {
                            foreach (var row in detectedRows)
                            {
                                surface.Mutate(x => x.DrawText(row.Value, font, Color.Black, new PointF(OffsetLeft(labelItem.Left), rowTop)));
                                rowTop += labelItem.RowHeight;
                            }
                        }

                        break;

                    default:
                        surface.Mutate(x => x.DrawText(labelItem.Content!, font, Color.Black, new PointF(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top))));
                        break;
                }

                if (layer is not null)
                {
                    var centerPoint = new System.Numerics.Vector2(OffsetLeft(labelItem.Left), OffsetTop(labelItem.Top));
                    var rotationMatrix = System.Numerics.Matrix3x2.CreateRotation(rotation * MathF.PI / 180f, centerPoint);
                    layer.Mutate(x => x.Transform(
                        new Rectangle(0, 0, layer.Width, layer.Height),
                        rotationMatrix,
                        image.Size(),
                        KnownResamplers.NearestNeighbor));

                    image.Mutate(x => x.DrawImage(layer, new Point(0, 0), 1f));
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Label item {labelItem.Id} ({labelItem.Type}) could not be drawn: {ex.Message}", ex);
            }
#pragma warning restore CA1031 // Do not catch general exception types
        }

        images.Add(image);
        return images;
    }

    /// <summary>
    /// Draws a barcode with its content as centered text below it.
    /// </summary>
    private static void GenerateBarcode(
        Image<Rgba32> canvas,
        BarcodeFormat format,
        LabelItem labelItem,
        Font font,
        Point origin)
    {
        var textSize = TextMeasurer.MeasureSize(labelItem.Content!, new TextOptions(font));
        int barcodeHeight = Math.Max(
            1,
            labelItem.Height - (int)Math.Ceiling(textSize.Height) - 2);

        var barcodeWriter = new ZXing.ImageSharp.BarcodeWriter<Rgba32>
        {
            Format = format,
            Options = new EncodingOptions
            {
                Height = barcodeHeight,
                Width = labelItem.Width,
                Margin = 0,
                PureBarcode = true
            }
        };

        using var barcodeImg = barcodeWriter.Write(labelItem.Content!);

        canvas.Mutate(x => x.DrawImage(barcodeImg, origin, new GraphicsOptions()));

        var textOptions = new RichTextOptions(font)
        {
            Origin = new PointF(origin.X + (barcodeImg.Width / 2f), origin.Y + barcodeHeight + 2),
            HorizontalAlignment = HorizontalAlignment.Center
        };

        canvas.Mutate(x => x.DrawText(textOptions, labelItem.Content!, Color.Black));
    }

    /// <summary>
    /// The font for a template font that is not installed here (e.g. Arial on Linux): the first installed of a few
    /// common sans fonts, else any installed font.
    /// </summary>
    private static FontFamily FallbackFontFamily()
    {
        foreach (var name in new[] { "Arial", "Liberation Sans", "DejaVu Sans", "Segoe UI", "Helvetica" })
        {
            if (SystemFonts.TryGet(name, out var family))
                return family;
        }

        return SystemFonts.Families.First();
    }

    /// <summary>
    /// Turns html content into plain text; line and paragraph tags become line breaks.
    /// </summary>
    private static string ConvertHtmlToPlainText(string? html)
    {
        if (string.IsNullOrEmpty(html))
            return string.Empty;

        var lineBreakRegex = new Regex("<(br|BR)\\s{0,1}\\/{0,1}>", RegexOptions.Multiline);
        var stripFormattingRegex = new Regex("<[^>]*(>|$)", RegexOptions.Multiline);
        var tagWhiteSpaceRegex = new Regex("(>|$)(\\W|\\n|\\r)+<", RegexOptions.Multiline);
        var paragraphRegex = new Regex("<(p|P)\\s{0,1}\\/{0,1}>", RegexOptions.Multiline);

        var text = WebUtility.HtmlDecode(html);
        text = tagWhiteSpaceRegex.Replace(text, "><");
        text = lineBreakRegex.Replace(text, Environment.NewLine);
        text = paragraphRegex.Replace(text, Environment.NewLine);
        text = stripFormattingRegex.Replace(text, string.Empty);

        return text;
    }

    /// <summary>
    /// Splits text into lines of at most the given length, breaking on white space.
    /// </summary>
    private static MatchCollection SplitToLines(string stringToSplit, int maximumLineLength)
    {
        return Regex.Matches(stringToSplit, "(.{1," + maximumLineLength.ToString() + "})(?:\\s|$)");
    }
}
