/*
 * Renders a label definition into a bitmap. Label data is first substituted into the items, and
 * then every main item whose optional condition holds is drawn onto one white image the size of
 * the label. Logos and rectangles go onto the image at once, while text is queued and drawn in a
 * single pass at the end, so it lands on top. Positions are shifted by the offsets from the
 * settings, and the result is a list holding the single image.
 */
using System.Net;
using System.Text.RegularExpressions;
using DynamicExpresso;
using Minoza.Scale.Data;
using ImageMagick;
using ZXing;

namespace Minoza.Scale.Core;

public class LabelService2
{
    public List<MagickImage> GenerateLabel(Data.Label label, LabelData labelData, LabelSettings labelSettings,
        bool transform)
    {
        label = ReplaceHelper.Replace(label, labelData);

        // Die eigentlichen Etiketten generieren.
        var images = new List<MagickImage>();

        var image = new MagickImage(MagickColors.White, label.Width, label.Height);
        var drawables = new Drawables();
        foreach (LabelItem labelItem in label.Items.Where(i => i.IsMainItem))
        {
            // A new interpreter is made for each item, so conditions can use the variables "data"
            // and "kg".
            var interpreter = new Interpreter().SetVariable("data", labelData)
                .SetVariable("kg", Unit.Kilogram);
            // An empty condition means the item is always drawn. The condition is evaluated
            // outside the try, so a failing or non-boolean expression throws without the wrapper
            // below.
            if (string.IsNullOrEmpty(labelItem.Condition) || (bool)interpreter.Eval(labelItem.Condition))
                try
                {
                    switch (labelItem.Type)
                    {
                        case ItemType.Image:
                            // The same logo file is read for every image item, whatever the item's
                            // content.
                            var logo = new MagickImage(AppContext.BaseDirectory + "/Assets/logo.bmp",
                                labelItem.Width,
                                labelItem.Height);
                            image.Composite(logo, SetLeftOffset(labelItem.Left), SetTopOffset(labelItem.Top),
                                CompositeOperator.Over);
                            logo.Dispose();
                            break;
                        case ItemType.Rectangle:
                            image.Rectangle(SetLeftOffset(labelItem.Left), SetTopOffset(labelItem.Top),
                                labelItem.Width, labelItem.Height);
                            break;
                        case ItemType.Text:
                            // Rows start at the item's top and step down by RowHeight. With Top
                            // 10, RowHeight 20 and three rows, they land at y 10, 30 and 50 before
                            // the offset is added.
                            int topRow = SetTopOffset(labelItem.Top);
                            var rows = SplitText(RemoveHtmlTags(labelItem.Content), labelItem.MaxChars)
                                .ToArray();
                            if (rows.Length <= labelItem.MaxRows)
                            {
                                foreach (Match match in rows)
                                {
                                    drawables.FontPointSize(labelItem.FontSize)
                                        .Text(SetLeftOffset(labelItem.Left), topRow, match.Value);
                                    topRow += labelItem.RowHeight;
                                }
                            }
                            else
                            {
                                // Die größe zum Drucken wird überschritten
                                LabelItem? alternativeLabelItem =
                                    label.Items.FirstOrDefault(i => i.Id == labelItem.AlternativeLabelItem);
                                // If too many rows are produced, the alternative item is drawn
                                // once with its raw Content, which is neither split nor stripped.
                                if (alternativeLabelItem != null)
                                    drawables.FontPointSize(alternativeLabelItem.FontSize)
                                        .Text(SetLeftOffset(alternativeLabelItem.Left),
                                            SetTopOffset(alternativeLabelItem.Top),
                                            alternativeLabelItem.Content);
                            }
                            break;
                        case ItemType.Barcode:
                            break;
                        case ItemType.QrCode:
                            break;
                        default:
                            drawables.FontPointSize(labelItem.FontSize)
                                .Text(SetLeftOffset(labelItem.Left), SetTopOffset(labelItem.Top), labelItem.Content);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException($"Label item {labelItem.Id} ({labelItem.Type}) could not be drawn: {ex.Message}", ex);
                }
        }

        // Queued text is drawn only here, after every logo and rectangle.
        drawables.Draw(image);
        images.Add(image);
        return images;

        int SetLeftOffset(int left)
        {
            // With no settings, coordinates pass through unchanged.
            return labelSettings == null ? left : left + labelSettings.LeftOffset;
        }

        int SetTopOffset(int top)
        {
            return labelSettings == null ? top : top + labelSettings.TopOffset;
        }
    }


    /// <summary>
    /// Bold is a weight rather than a slant, so it maps to normal style with bold weight. Italic
    /// and oblique keep normal weight.
    /// </summary>
    internal static (FontStyleType style, FontWeight weight) GetStyle(FontStyleType fontStyle)
    {
        return fontStyle switch
        {
            FontStyleType.Bold => (FontStyleType.Normal, FontWeight.Bold),
            FontStyleType.Italic => (FontStyleType.Italic, FontWeight.Normal),
            FontStyleType.Oblique => (FontStyleType.Oblique, FontWeight.Normal),
            _ => (FontStyleType.Normal, FontWeight.Normal)
        };
    }

    internal static string RemoveHtmlTags(string? html)
    {
        if (string.IsNullOrEmpty(html)) return string.Empty;
        // The order matters: entities are decoded, whitespace between tags is collapsed, br and p
        // become line breaks, and only then are the remaining tags removed.
        var lineBreakRegex = new Regex(@"<(br|BR)\s{0,1}\/{0,1}>", RegexOptions.Multiline);
        // This also matches an unclosed tag that runs to the end of the text.
        var stripFormattingRegex = new Regex(@"<[^>]*(>|$)", RegexOptions.Multiline);
        var tagWhiteSpaceRegex = new Regex(@"(>|$)(\W|\n|\r)+<", RegexOptions.Multiline);
        var paragraphBreakRegex = new Regex(@"<(p|P)\s{0,1}\/{0,1}>", RegexOptions.Multiline);
        string text = html;
        text = WebUtility.HtmlDecode(text);
        text = tagWhiteSpaceRegex.Replace(text, "><");
        text = lineBreakRegex.Replace(text, Environment.NewLine);
        text = paragraphBreakRegex.Replace(text, Environment.NewLine);
        text = stripFormattingRegex.Replace(text, string.Empty);
        return text;
    }

    internal static MatchCollection SplitText(string stringToSplit, int maximumLineLength)
    {
        // Each match takes greedily up to the maximum number of characters, ending before
        // whitespace or at the end. With a maximum of 10, "Fresh apple juice" gives "Fresh ",
        // "apple " and "juice". Because '.' skips newlines, the inserted line breaks force a new
        // row.
        return Regex.Matches(stringToSplit, @"(.{1," + maximumLineLength + @"})(?:\s|$)");
    }
}
