using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Internal.Utils
{
    public static class ConcurrentDictionaryExtensions
    {
        /// <summary>
        /// Removes every entry the predicate holds for; entries removed meanwhile by others are skipped.
        /// </summary>
        public static void RemoveItems<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, Func<KeyValuePair<TKey, TValue>, bool> predicate)
        {
            foreach (KeyValuePair<TKey, TValue> entry in dictionary.Where(predicate).ToList())
            {
                dictionary.TryRemove(entry.Key, out _);
            }
        }
    }
}
