using System.Collections.Generic;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// Dictionary.TryAdd as newer frameworks have it, for net48: adds only when the key is absent,
    /// so the first stored value stays.
    /// </summary>
    internal static class DictionaryExtensions
    {
        public static bool TryAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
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
