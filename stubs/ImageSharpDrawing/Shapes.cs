// Stands in for SixLabors.ImageSharp.Drawing (not to be used: paid licence): the shape types the label renderers use.
namespace SixLabors.ImageSharp.Drawing;

/// <summary>A closed shape given as one or more polygons (figures).</summary>
public interface IPath
{
    /// <summary>The closed figures of the shape, in pixel coordinates.</summary>
    IReadOnlyList<PointF[]> Figures { get; }
}

/// <summary>An axis-aligned rectangle.</summary>
public sealed class RectangularPolygon : IPath
{
    public RectangularPolygon(float x, float y, float width, float height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
        Figures = new[]
        {
            new[] { new PointF(x, y), new PointF(x + width, y), new PointF(x + width, y + height), new PointF(x, y + height) },
        };
    }

    public float X { get; }

    public float Y { get; }

    public float Width { get; }

    public float Height { get; }

    public IReadOnlyList<PointF[]> Figures { get; }
}
