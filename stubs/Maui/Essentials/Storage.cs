// Stand-in for Microsoft.Maui.Essentials (Storage): preferences kept in a JSON file, app package files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Microsoft.Maui.Storage
{
    public interface IPreferences
    {
        bool ContainsKey(string key, string sharedName = null);
        void Remove(string key, string sharedName = null);
        void Clear(string sharedName = null);
        void Set<T>(string key, T value, string sharedName = null);
        T Get<T>(string key, T defaultValue, string sharedName = null);
    }

    public static class Preferences
    {
        public static IPreferences Default { get; } = new FilePreferences("preferences.json");

        public static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("CUSTOMERAPP_DATA");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CustomerApp.Maui") : dir;
            }
        }

        public static T Get<T>(string key, T defaultValue) => Default.Get(key, defaultValue);
    }

    sealed class FilePreferences : IPreferences
    {
        readonly object _lock = new();
        readonly string _name;
        Dictionary<string, string> _values;
        public FilePreferences(string name) => _name = name;
        string FilePath => Path.Combine(Preferences.Folder, _name);

        static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;

        Dictionary<string, string> Load()
        {
            var path = FilePath;
            if (_values != null && _loadedFrom == path) return _values;
            _loadedFrom = path;
            return _values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
        }

        string _loadedFrom;

        void Save()
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(_values, new JsonSerializerOptions { WriteIndented = true }));
        }

        public bool ContainsKey(string key, string sharedName = null) { lock (_lock) return Load().ContainsKey(Key(key, sharedName)); }

        public void Remove(string key, string sharedName = null) { lock (_lock) { if (Load().Remove(Key(key, sharedName))) Save(); } }

        public void Clear(string sharedName = null) { lock (_lock) { Load().Clear(); Save(); } }

        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_lock)
            {
                if (value == null) { Remove(key, sharedName); return; }
                Load()[Key(key, sharedName)] = value is DateTime d ? d.ToBinary().ToString(CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
                Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            string s;
            lock (_lock) if (!Load().TryGetValue(Key(key, sharedName), out s)) return defaultValue;
            try
            {
                var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (t == typeof(DateTime)) return (T)(object)DateTime.FromBinary(long.Parse(s, CultureInfo.InvariantCulture));
                return (T)Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            catch (FormatException) { return defaultValue; }
        }
    }

    public interface ISecureStorage
    {
        Task<string> GetAsync(string key);
        Task SetAsync(string key, string value);
        bool Remove(string key);
        void RemoveAll();
    }

    public static class SecureStorage
    {
        sealed class Impl : ISecureStorage
        {
            readonly FilePreferences _file = new("securestorage.json");
            public Task<string> GetAsync(string key) => Task.FromResult(_file.Get<string>(key, null));
            public Task SetAsync(string key, string value) { _file.Set(key, value); return Task.CompletedTask; }
            public bool Remove(string key) { var had = _file.ContainsKey(key); _file.Remove(key); return had; }
            public void RemoveAll() => _file.Clear();
        }

        public static ISecureStorage Default { get; } = new Impl();
    }

    public interface IFileSystem
    {
        string AppDataDirectory { get; }
        string CacheDirectory { get; }
        Task<Stream> OpenAppPackageFileAsync(string filename);
    }

    public static class FileSystem
    {
        sealed class Impl : IFileSystem
        {
            public string AppDataDirectory => Preferences.Folder;
            public string CacheDirectory => Path.Combine(AppDataDirectory, "cache");

            public Task<Stream> OpenAppPackageFileAsync(string filename)
            {
                var path = Path.Combine(AppContext.BaseDirectory, filename);
                if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, "Resources", "Raw", filename);
                return Task.FromResult<Stream>(File.OpenRead(path));
            }
        }

        public static IFileSystem Current { get; } = new Impl();
        public static string AppDataDirectory => Current.AppDataDirectory;
        public static string CacheDirectory => Current.CacheDirectory;
        public static Task<Stream> OpenAppPackageFileAsync(string filename) => Current.OpenAppPackageFileAsync(filename);
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath) { FullPath = fullPath; FileName = Path.GetFileName(fullPath); }
        public string FullPath { get; }
        public string FileName { get; set; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }
}
