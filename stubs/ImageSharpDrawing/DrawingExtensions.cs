// Stands in for SixLabors.ImageSharp.Drawing (not to be used: paid licence): the Fill/Draw/DrawText calls the label
// renderers make, drawing for real on the image (shapes and SixLabors.Fonts glyph outlines, filled with non-zero winding).
using SixLabors.Fonts;
using SixLabors.ImageSharp.Processing;

namespace SixLabors.ImageSharp.Drawing.Processing;

public static class DrawingExtensions
{
    /// <summary>Fills the shape with a solid colour.</summary>
    public static IImageProcessingContext Fill(this IImageProcessingContext ctx, Color color, IPath path)
        => ctx.ApplyProcessor(new PolygonFillProcessor(path.Figures, color));

    /// <summary>Draws the outline of the shape, centred on its edges.</summary>
    public static IImageProcessingContext Draw(this IImageProcessingContext ctx, Color color, float thickness, IPath path)
        => ctx.ApplyProcessor(new PolygonFillProcessor(Outline.Stroke(path.Figures, thickness), color));

    public static IImageProcessingContext Draw(this IImageProcessingContext ctx, Pen pen, IPath path)
        => ctx.Draw(pen.Color, pen.Width, path);

    /// <summary>Draws text laid out by the options (origin, wrapping, alignment).</summary>
    public static IImageProcessingContext DrawText(this IImageProcessingContext ctx, RichTextOptions options, string text, Color color)
    {
        var glyphs = new GlyphOutlines();
        TextRenderer.RenderTextTo(glyphs, text, options);
        return ctx.ApplyProcessor(new PolygonFillProcessor(glyphs.Figures, color));
    }

    /// <summary>Draws text with its top left corner at the location.</summary>
    public static IImageProcessingContext DrawText(this IImageProcessingContext ctx, string text, Font font, Color color, PointF location)
        => ctx.DrawText(new RichTextOptions(font) { Origin = location }, text, color);
}
