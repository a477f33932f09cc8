/*
 * Wraps a System.Runtime.Caching MemoryCache behind ICacheProvider, where each method returns
 * early or yields default when the key is null, empty or whitespace.
 */
#nullable enable

using Melvimex.Caching;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Caching;

namespace Melvimex.Extensions.Caching;

internal class MemoryCacheProvider : ICacheProvider
{
    private readonly MemoryCache _cache;

    public MemoryCacheProvider(MemoryCache cache)
    {
        _cache = cache;
    }

    public void Set<T>(string cacheKey, T value)
    {
        if (string.IsNullOrWhiteSpace(cacheKey))
        {
            return;
        }

        // Entries stored without an explicit expiry expire 20 minutes from now, as an absolute
        // expiry rather than a sliding one.
        _cache.Set(cacheKey, value, DateTimeOffset.Now.AddMinutes(20));
    }

    public void Set<T>(string cacheKey, T value, DateTimeOffset absoluteExpiration)
    {
        // An expiry that is already in the past is dropped silently rather than stored.
        if (string.IsNullOrWhiteSpace(cacheKey) ||
            absoluteExpiration < DateTimeOffset.Now)
        {
            return;
        }

        _cache.Set(cacheKey, value, absoluteExpiration);
    }

    public T? Get<T>(string cacheKey)
    {
        if (string.IsNullOrWhiteSpace(cacheKey))
        {
            return default;
        }

        var cached = _cache.Get(cacheKey);
        // A missing key yields default, while a stored value of another type makes the cast throw
        // InvalidCastException.
        return cached is null ? default : (T?)cached;
    }

    public void Remove<T>(string cacheKey)
    {
        if (string.IsNullOrWhiteSpace(cacheKey))
        {
            return;
        }

        _cache.Remove(cacheKey);
    }
}
