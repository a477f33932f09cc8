using System.Collections.Generic;

namespace System
{
    /// <summary>
    /// Dictionary.TryAdd, which .NET Framework 4.8 lacks: adds the value only when the key is not
    /// there yet.
    /// </summary>
    internal static class DictionaryExtensions
    {
        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                return false;
            }

            dictionary.Add(key, value);
            return true;
        }
    }
}
