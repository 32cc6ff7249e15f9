using Microsoft.Extensions.Caching.Distributed;
using System;
using System.Text.Json;

namespace Sellaro.Caching
{
    /// <summary>
    /// distributed cache extensions, values stored as JSON
    /// </summary>
    public static class CacheExtensions
    {
        /// <summary>
        /// Get the stored value, or default when the key is missing
        /// </summary>
        public static T Get<T>(this IDistributedCache cache, string key)
        {
            // A missing key gives default, so null for reference types and 0 for int.
            return cache.Get(key) is byte[] bytes ? JsonSerializer.Deserialize<T>(bytes) : default;
        }

        /// <summary>
        /// Store the value, expiring that long from now
        /// </summary>
        public static void Set<T>(this IDistributedCache cache, string key, T value, TimeSpan expiration)
        {
            // Expiry counts from this call; later reads do not extend it.
            cache.Set(key, JsonSerializer.SerializeToUtf8Bytes(value), new() { AbsoluteExpirationRelativeToNow = expiration });
        }
    }
}
