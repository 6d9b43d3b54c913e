// Stand-in for the Settings plugin (Plugin.Settings), which no registry serves here: the values are
// kept in memory for the life of the process.
using System.Collections.Concurrent;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue = default);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        static ISettings current;

        public static ISettings Current => current ??= new MemorySettings();

        class MemorySettings : ISettings
        {
            readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

            public T GetValueOrDefault<T>(string key, T defaultValue = default)
            {
                return values.TryGetValue(key, out var value) ? (T)value : defaultValue;
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                values[key] = value;
                return true;
            }
        }
    }
}
