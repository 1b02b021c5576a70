// Stand-in for Plugin.Settings: string settings kept in the phone's settings file.
using CustomerApp.Stubs;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
        void Remove(string key);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        class FileSettings : ISettings
        {
            public string GetValueOrDefault(string key, string defaultValue) => Phone.Get(key) ?? defaultValue;

            public bool AddOrUpdateValue(string key, string value)
            {
                Phone.Set(key, value);
                return true;
            }

            public void Remove(string key) => Phone.Set(key, null);
        }
    }
}
