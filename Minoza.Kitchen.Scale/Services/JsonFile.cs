/*
 * Reads and writes JSON files with shared web-style serializer options, writing through a
 * temporary file so an interrupted save leaves the previous file in place.
 */
using System.Text.Json;

namespace Minoza.Kitchen.Scale.Services;

internal static class JsonFile
{
    public static JsonSerializerOptions Options { get; } = new(JsonSerializerDefaults.Web)
    {
        WriteIndented = true
    };

    public static T? Read<T>(string path)
    {
        try
        {
            return File.Exists(path)
                ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), Options)
                : default;
        }
        catch (JsonException)
        {
            // A missing file or malformed JSON yields default, so callers fall back with ??; IO
            // errors still propagate.
            return default;
        }
    }

    public static void Write<T>(string path, T value)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        var tmp = path + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(value, Options));
        File.Move(tmp, path, overwrite: true);
    }
}
