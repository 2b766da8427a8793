// Stands in for SixLabors.ImageSharp.Drawing (not to be used: paid licence): the text options the label renderers use.
// Origin, WrappingLength, HorizontalAlignment etc. come from SixLabors.Fonts' TextOptions, which lays the text out.
using SixLabors.Fonts;

namespace SixLabors.ImageSharp.Drawing.Processing;

/// <summary>Options for drawing text on an image.</summary>
public class RichTextOptions : TextOptions
{
    public RichTextOptions(Font font)
        : base(font)
    {
    }
}
