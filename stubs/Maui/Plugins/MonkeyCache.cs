// Stand-in for MonkeyCache: only its namespace is imported; caching goes through the app's own IDataCache.
namespace MonkeyCache { internal static class MonkeyCacheNamespace { } }
