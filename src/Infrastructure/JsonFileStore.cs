/*
 * Stores values as indented JSON files and reads them back, returning a caller-supplied default
 * when the file is missing, deserializes to null, or holds malformed JSON. A malformed file is
 * renamed aside with a timestamp suffix before the default is returned, so a later save writes a
 * fresh file.
 */
using System.Text;
using System.Text.Json;

namespace DepotDownloaderGuiHelper.Infrastructure;

public sealed class JsonFileStore
{
    private static readonly JsonSerializerOptions SerializerOptions = new()
    {
        WriteIndented = true
    };

    public async Task<T> LoadOrDefaultAsync<T>(string path, T defaultValue)
    {
        if (!File.Exists(path))
        {
            return defaultValue;
        }

        try
        {
            await using var stream = File.OpenRead(path);
            var value = await JsonSerializer.DeserializeAsync<T>(stream, SerializerOptions);
            // A JSON literal null deserializes to null, so it also yields the default.
            return value ?? defaultValue;
        }
        catch (JsonException)
        {
            MoveBrokenFile(path);
            return defaultValue;
        }
    }

    public async Task SaveAsync<T>(string path, T value)
    {
        var directory = Path.GetDirectoryName(path);
        if (!string.IsNullOrWhiteSpace(directory))
        {
            Directory.CreateDirectory(directory);
        }

        var json = JsonSerializer.Serialize(value, SerializerOptions);
        // UTF8Encoding(false) writes the file without a byte-order mark.
        await File.WriteAllTextAsync(path, json, new UTF8Encoding(false));
    }

    private static void MoveBrokenFile(string path)
    {
        var brokenPath = $"{path}.broken-{DateTime.Now:yyyyMMdd-HHmmss}.json";
        File.Move(path, brokenPath, overwrite: false);
    }
}
