// Stand-in for the phone under the Forms plug-ins: its settings file, the answers it gives and the log of what it was asked to do.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace CustomerApp.Stubs
{
    public static class Phone
    {
        public static readonly List<string> Log = new List<string>();
        public static event Action<string> Asked;
        public static readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
        static string loaded;
        static Dictionary<string, string> store;

        public static string Folder => Environment.GetEnvironmentVariable("CUSTOMERAPP_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CustomerApp");

        public static void Do(string what)
        {
            lock (Log) Log.Add(what);
            Asked?.Invoke(what);
        }

        public static string Answer(string key, string otherwise)
        {
            lock (Answers) return Answers.TryGetValue(key, out var value) ? value : otherwise;
        }

        public static string Get(string key)
        {
            lock (Answers) return Load().TryGetValue(key, out var value) ? value : null;
        }

        public static void Set(string key, string value)
        {
            lock (Answers)
            {
                if (value == null) Load().Remove(key); else Load()[key] = value;
                Directory.CreateDirectory(Folder);
                File.WriteAllText(loaded, JsonConvert.SerializeObject(store));
            }
        }

        static Dictionary<string, string> Load()
        {
            var file = Path.Combine(Folder, "preferences.json");
            if (file != loaded)
            {
                store = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                loaded = file;
            }
            return store;
        }
    }
}
