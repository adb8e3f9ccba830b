using System.Collections.Concurrent;

namespace Miverio.IA.Infrastructure.Core.Cache
{
    /// <summary>
    /// Process-wide key/value cache (dictionaries, icon and style resources).
    /// </summary>
    public static class DataCache
    {
        private static readonly ConcurrentDictionary<string, object> Items = new ConcurrentDictionary<string, object>();

        public static void Set<T>(string key, T value)
        {
            Items[key] = value;
        }

        /// <summary>
        /// default(T) when the key is missing or holds another type.
        /// </summary>
        public static T Get<T>(string key)
        {
            return Items.TryGetValue(key, out object value) && value is T typed ? typed : default(T);
        }
    }
}
