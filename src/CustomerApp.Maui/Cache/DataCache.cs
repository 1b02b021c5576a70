// The dealer app's data cache: entries with an expiry, kept in a file in the app's cache folder.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace CustomerApp.Cache;

public interface IDataCache
{
    T? GetCacheIfAvailable<T>(string key, bool forceRefresh);
    void SetData<T>(string key, T data, TimeSpan expireIn);
    T? GetData<T>(string key);
    void DeleteData(string key);
    IEnumerable<string> GetCacheKeys();
    bool IsExpired(string key);
    void ClearCache();
}

public class DataCache : IDataCache
{
    private static readonly JsonSerializerOptions Options = new() { Converters = { new JsonStringEnumConverter() } };
    private readonly string _path = Path.Combine(FileSystem.CacheDirectory, "datacache.json");
    private readonly object _lock = new();
    private Dictionary<string, Entry>? _entries;

    private record Entry(DateTime ExpiresUtc, JsonNode? Data);

    private Dictionary<string, Entry> Entries => _entries ??= Load();

    private Dictionary<string, Entry> Load()
    {
        try
        {
            return File.Exists(_path)
                ? JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(_path)) ?? new()
                : new();
        }
        catch (JsonException)
        {
            return new();
        }
    }

    public T? GetCacheIfAvailable<T>(string key, bool forceRefresh) =>
        forceRefresh || IsExpired(key) ? default : GetData<T>(key);

    public void SetData<T>(string key, T data, TimeSpan expireIn)
    {
        lock (_lock)
        {
            Entries[key] = new Entry(DateTime.UtcNow + expireIn, JsonSerializer.SerializeToNode(data, Options));
            Save();
        }
    }

    public T? GetData<T>(string key)
    {
        lock (_lock)
        {
            return Entries.TryGetValue(key, out var entry) && entry.Data is not null ? entry.Data.Deserialize<T>(Options) : default;
        }
    }

    public void DeleteData(string key)
    {
        lock (_lock)
        {
            if (Entries.Remove(key))
            {
                Save();
            }
        }
    }

    public IEnumerable<string> GetCacheKeys()
    {
        lock (_lock)
        {
            return Entries.Keys.ToArray();
        }
    }

    public bool IsExpired(string key)
    {
        lock (_lock)
        {
            return !Entries.TryGetValue(key, out var entry) || entry.ExpiresUtc < DateTime.UtcNow;
        }
    }

    public void ClearCache()
    {
        lock (_lock)
        {
            Entries.Clear();
            Save();
        }
    }

    private void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
        File.WriteAllText(_path, JsonSerializer.Serialize(Entries));
    }
}
