// Stands in for SixLabors.ImageSharp.Drawing (not to be used: paid licence): the rasterising behind Fill, Draw and
// DrawText. Shapes, strokes and glyph outlines become polygons that are filled scan line by scan line (non-zero winding,
// pixel centres, no anti-aliasing: the labels are black on white).
using System.Numerics;
using SixLabors.Fonts;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing.Processors;

namespace SixLabors.ImageSharp.Drawing.Processing;

/// <summary>Fills closed polygons with one colour.</summary>
internal sealed class PolygonFillProcessor : IImageProcessor
{
    private readonly IReadOnlyList<PointF[]> _figures;
    private readonly Color _color;

    public PolygonFillProcessor(IReadOnlyList<PointF[]> figures, Color color)
    {
        _figures = figures;
        _color = color;
    }

    public IImageProcessor<TPixel> CreatePixelSpecificProcessor<TPixel>(Configuration configuration, Image<TPixel> source, Rectangle sourceRectangle)
        where TPixel : unmanaged, IPixel<TPixel>
        => new Applier<TPixel>(this, source, sourceRectangle);

    private sealed class Applier<TPixel> : IImageProcessor<TPixel>
        where TPixel : unmanaged, IPixel<TPixel>
    {
        private readonly PolygonFillProcessor _owner;
        private readonly Image<TPixel> _image;
        private readonly Rectangle _bounds;

        public Applier(PolygonFillProcessor owner, Image<TPixel> image, Rectangle bounds)
        {
            _owner = owner;
            _image = image;
            _bounds = Rectangle.Intersect(bounds, image.Bounds());
        }

        public void Execute()
        {
            var pixel = _owner._color.ToPixel<TPixel>();
            // A pixel counts only when its centre lies inside a figure, so edges come out hard.
            // ImageSharp.Drawing anti-aliases fills and text by default and gives edge pixels
            // partial coverage.
            var spans = Scanline.Spans(_owner._figures, _bounds);
            foreach (ImageFrame<TPixel> frame in _image.Frames)
            {
                foreach (var (y, from, to) in spans)
                {
                    for (var x = from; x < to; x++)
                    {
                        // The colour overwrites each covered pixel as it is, and graphics options
                        // and alpha are ignored. ImageSharp.Drawing blends the fill into the
                        // existing pixels.
                        frame[x, y] = pixel;
                    }
                }
            }
        }

        public void Dispose()
        {
        }
    }
}

internal static class Scanline
{
    /// <summary>
    /// The runs of pixels (row, first x, end x exclusive) whose centres lie inside the figures by the non-zero
    /// winding rule, clipped to the bounds.
    /// </summary>
    public static List<(int Y, int From, int To)> Spans(IReadOnlyList<PointF[]> figures, Rectangle bounds)
    {
        var edges = new List<(float X0, float Y0, float X1, float Y1)>();
        var top = float.MaxValue;
        var bottom = float.MinValue;
        foreach (var figure in figures)
        {
            for (var i = 0; i < figure.Length; i++)
            {
                var a = figure[i];
                var b = figure[(i + 1) % figure.Length];
                if (a.Y == b.Y) continue;
                edges.Add((a.X, a.Y, b.X, b.Y));
                top = MathF.Min(top, MathF.Min(a.Y, b.Y));
                bottom = MathF.Max(bottom, MathF.Max(a.Y, b.Y));
            }
        }

        var spans = new List<(int, int, int)>();
        if (edges.Count == 0) return spans;

        var firstRow = Math.Max(bounds.Top, (int)MathF.Floor(top));
        var lastRow = Math.Min(bounds.Bottom - 1, (int)MathF.Ceiling(bottom));
        var crossings = new List<(float X, int Direction)>();
        for (var y = firstRow; y <= lastRow; y++)
        {
            var centre = y + 0.5f;
            crossings.Clear();
            foreach (var (x0, y0, x1, y1) in edges)
            {
                var down = y1 > y0;
                var low = down ? y0 : y1;
                var high = down ? y1 : y0;
                if (centre < low || centre >= high) continue;
                var x = x0 + (centre - y0) * (x1 - x0) / (y1 - y0);
                crossings.Add((x, down ? 1 : -1));
            }
            crossings.Sort((p, q) => p.X.CompareTo(q.X));

            var winding = 0;
            var start = 0f;
            foreach (var (x, direction) in crossings)
            {
                var before = winding;
                winding += direction;
                if (before == 0 && winding != 0)
                {
                    start = x;
                }
                else if (before != 0 && winding == 0)
                {
                    // Pixels whose centre x + 0.5 lies in [start, x).
                    var from = Math.Max(bounds.Left, (int)MathF.Ceiling(start - 0.5f));
                    var to = Math.Min(bounds.Right, (int)MathF.Ceiling(x - 0.5f));
                    if (to > from) spans.Add((y, from, to));
                }
            }
        }
        return spans;
    }
}

internal static class Outline
{
    /// <summary>
    /// The stroke of closed figures as polygons: each edge becomes a band of the thickness, lengthened by half the
    /// thickness at both ends so the corners are closed. All bands turn the same way, so they join under non-zero winding.
    /// </summary>
    public static IReadOnlyList<PointF[]> Stroke(IReadOnlyList<PointF[]> figures, float thickness)
    {
        var half = thickness / 2f;
        var bands = new List<PointF[]>();
        foreach (var figure in figures)
        {
            for (var i = 0; i < figure.Length; i++)
            {
                Vector2 a = figure[i];
                Vector2 b = figure[(i + 1) % figure.Length];
                var length = Vector2.Distance(a, b);
                if (length == 0) continue;
                var along = (b - a) / length * half;
                var across = new Vector2(-along.Y, along.X);
                a -= along;
                b += along;
                bands.Add(new PointF[] { a + across, b + across, b - across, a - across });
            }
        }
        return bands;
    }
}

/// <summary>Collects the glyph outlines that SixLabors.Fonts lays out, with curves cut into short lines.</summary>
internal sealed class GlyphOutlines : IGlyphRenderer
{
    private const int CurveSteps = 8;

    private readonly List<PointF[]> _figures = new();
    private readonly List<PointF> _current = new();
    private Vector2 _last;

    public IReadOnlyList<PointF[]> Figures => _figures;

    public void BeginText(in FontRectangle bounds)
    {
    }

    public bool BeginGlyph(in FontRectangle bounds, in GlyphRendererParameters parameters) => true;

    public void BeginFigure() => _current.Clear();

    public void MoveTo(Vector2 point)
    {
        CloseFigure();
        Add(point);
    }

    public void LineTo(Vector2 point) => Add(point);

    public void QuadraticBezierTo(Vector2 secondControlPoint, Vector2 point)
    {
        var start = _last;
        for (var i = 1; i <= CurveSteps; i++)
        {
            var t = i / (float)CurveSteps;
            var u = 1 - t;
            Add(u * u * start + 2 * u * t * secondControlPoint + t * t * point);
        }
    }

    public void CubicBezierTo(Vector2 secondControlPoint, Vector2 thirdControlPoint, Vector2 point)
    {
        var start = _last;
        for (var i = 1; i <= CurveSteps; i++)
        {
            var t = i / (float)CurveSteps;
            var u = 1 - t;
            Add(u * u * u * start + 3 * u * u * t * secondControlPoint + 3 * u * t * t * thirdControlPoint + t * t * t * point);
        }
    }

    public void EndFigure() => CloseFigure();

    public void EndGlyph()
    {
    }

    public void EndText() => CloseFigure();

    /// <summary>
    /// Underline, strikeout and overline are never drawn here, because this stub asks for no
    /// decorations. ImageSharp.Drawing draws the decorations that the text options request.
    /// </summary>
    public TextDecorations EnabledDecorations() => TextDecorations.None;

    public void SetDecoration(TextDecorations textDecorations, Vector2 start, Vector2 end, float thickness)
    {
    }

    private void Add(Vector2 point)
    {
        _current.Add(point);
        _last = point;
    }

    private void CloseFigure()
    {
        if (_current.Count >= 3) _figures.Add(_current.ToArray());
        _current.Clear();
    }
}
