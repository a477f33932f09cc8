/*
 * Generic key-based cache with typed Get and Remove. One Set overload takes an absolute expiration
 * time.
 */
using System;

namespace Melvimex.Caching
{
    public interface ICacheProvider
    {
        void Set<T>(string cacheKey, T value);

        void Set<T>(string cacheKey, T value, DateTimeOffset absoluteExpiration);

        T Get<T>(string cacheKey);

        void Remove<T>(string cacheKey);
    }
}
