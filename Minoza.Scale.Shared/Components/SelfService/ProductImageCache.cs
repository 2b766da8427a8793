/*
 * Turns product image files into JPEG data URLs no larger than 240 pixels per side and caches them
 * for the whole process, keyed by relative path. GetAsync stores one load task per path and hands
 * it to later callers. TryGet returns a value only once that task has finished successfully.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.Formats.Jpeg;

namespace Minoza.Scale.Shared.Components.SelfService;

public static class ProductImageCache
{
    private const int MaxSize = 240;

    private static readonly ConcurrentDictionary<string, Task<string>> _cache = new();

    public static string? TryGet(string imagePath)
    {
        if (string.IsNullOrEmpty(imagePath)) return null;
        // A pending or faulted load gives null, so a caller can render without waiting.
        return _cache.TryGetValue(imagePath, out var t) && t.IsCompletedSuccessfully ? t.Result : null;
    }

    public static Task<string> GetAsync(string imagePath)
    {
        if (string.IsNullOrEmpty(imagePath)) return Task.FromResult(string.Empty);
        var task = _cache.GetOrAdd(imagePath, path => Task.Run(() => Load(path)));
        // A load can fail before GetOrAdd has stored its task, where Load's TryRemove finds nothing;
        // its empty result is dropped here once stored, so a later call loads again.
        _ = task.ContinueWith(t => t.Result.Length == 0 && _cache.TryRemove(new KeyValuePair<string, Task<string>>(imagePath, t)));
        return task;
    }

    private static string Load(string imagePath)
    {      
        try
        {
            var appPath = System.IO.Path.Combine(
                Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData
                ), "scale", "images"
            );
            var filePath = Path.Combine( appPath, imagePath);
            using var image = Image.Load<Rgba32>(filePath);
            // ResizeMode.Max keeps the aspect ratio inside 240 by 240, so a 480 by 300 image
            // becomes 240 by 150. Smaller images keep their size. Transparent areas are filled
            // white before JPEG encoding.
            image.Mutate(x =>
            {
                if (image.Width > MaxSize || image.Height > MaxSize)
                    x.Resize(new ResizeOptions { Size = new Size(MaxSize, MaxSize), Mode = ResizeMode.Max });

                x.BackgroundColor(Color.White);
            });
            using var jpgStream = new MemoryStream();
            image.SaveAsJpeg(jpgStream, new JpegEncoder { Quality = 85 });
            return "data:image/jpeg;base64," + Convert.ToBase64String(jpgStream.ToArray());
        }
        catch
        {
            // The failed entry is dropped, so a later GetAsync call starts a new load instead of
            // reusing the empty result.
            _cache.TryRemove(imagePath, out _);
            return string.Empty;
        }
    }
}
