/*
 * Wraps a Dictionary so that reading a missing key returns the default value instead of throwing.
 * The object-keyed indexer and Contains serve IEasyDictionary callers that do not know the type
 * parameters; a key of the wrong type gives null or false. The dictionary passed in is held by
 * reference and exposed as Dictionary.
 */
using System.Collections.Generic;

namespace Melvimex.Synctool.App.ViewModels.Utils
{
    public class EasyDictionary<TKey, TValue> : IEasyDictionary
    {
        private readonly Dictionary<TKey, TValue> _dictionary;

        public int Count => _dictionary.Count;

        public Dictionary<TKey, TValue> Dictionary => _dictionary;

        public object this[object key]
        {
            get
            {
                // For EasyDictionary<string, int>, this[(object)5] returns null, and this["x"]
                // with "x" missing returns a boxed 0.
                if (key is TKey keyValue)
                {
                    return this[keyValue];
                }

                return null;
            }
        }

        public TValue this[TKey key]
        {
            get
            {
                if (_dictionary.ContainsKey(key))
                {
                    return _dictionary[key];
                }
                return default;
            }
            set
            {
                // Adds the key or overwrites its value; it never throws for a duplicate key.
                _dictionary[key] = value;
            }
        }

        public EasyDictionary() : this(new Dictionary<TKey, TValue>())
        {

        }

        public EasyDictionary(Dictionary<TKey, TValue> dictionary)
        {
            _dictionary = dictionary;
        }

        public bool Contains(object key)
        {
            if(key is TKey keyValue)
            {
                return _dictionary.ContainsKey(keyValue);
            }

            return false;
        }
    }

}
