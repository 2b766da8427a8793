// Stands in for the ZXing.Net ImageSharp binding (ZXing.Net.Bindings.ImageSharp, not served):
// BarcodeWriter<TPixel>, whose Write returns an ImageSharp image. It hands the encoded matrix on to
// ZXing.Net's own pixel-data renderer and loads those pixels into an Image<TPixel>.
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.ImageSharp;

/// <summary>A barcode writer that renders to an ImageSharp image.</summary>
public class BarcodeWriter<TPixel> : global::ZXing.BarcodeWriter<Image<TPixel>> where TPixel : unmanaged, IPixel<TPixel>
{
    public BarcodeWriter()
    {
        Options = new EncodingOptions();
        Renderer = new ImageSharpRenderer<TPixel>();
    }
}

/// <summary>Renders a bit matrix to an ImageSharp image through ZXing.Net's <see cref="PixelDataRenderer"/>.</summary>
public class ImageSharpRenderer<TPixel> : IBarcodeRenderer<Image<TPixel>> where TPixel : unmanaged, IPixel<TPixel>
{
    private readonly PixelDataRenderer _pixelDataRenderer = new();

    public Image<TPixel> Render(BitMatrix matrix, BarcodeFormat format, string content)
        => Render(matrix, format, content, new EncodingOptions());

    public Image<TPixel> Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
    {
        var pixelData = _pixelDataRenderer.Render(matrix, format, content, options);
        // PixelDataRenderer writes 4 bytes per pixel in B, G, R, A order.
        using var bgra = Image.LoadPixelData<Bgra32>(pixelData.Pixels, pixelData.Width, pixelData.Height);
        return bgra.CloneAs<TPixel>();
    }
}
