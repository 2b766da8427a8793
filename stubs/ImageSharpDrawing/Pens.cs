// Stands in for SixLabors.ImageSharp.Drawing (not to be used: paid licence): the solid pen the label renderers use.
namespace SixLabors.ImageSharp.Drawing.Processing;

/// <summary>A solid line of one colour and width.</summary>
public sealed class Pen
{
    public Pen(Color color, float width)
    {
        Color = color;
        Width = width;
    }

    public Color Color { get; }

    public float Width { get; }
}

public static class Pens
{
    public static Pen Solid(Color color, float width) => new(color, width);
}
