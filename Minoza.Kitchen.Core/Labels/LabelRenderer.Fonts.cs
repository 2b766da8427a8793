using SixLabors.Fonts;

namespace Minoza.Kitchen.Core.Labels;

public partial class LabelRenderer
{
    /// <summary>The label font in the given size (pixels) and style.</summary>
    private Font Font(float size, FontStyle style) => _family.CreateFont(size, style);
}
