using System.Collections.Generic;

namespace Melvimex.Collections
{
    /// <summary>
    /// The bucket pattern gives flexibility to the class that implements it to structure the data however
    /// it requires.
    /// </summary>
    public interface IPersistentData
    {
        /// <summary>
        /// Gets the value for the given bucket under the given key, if it exists, otherwise returns null
        /// </summary>
        /// <param name="bucket"></param>
        /// <param name="key"></param>
        string Get(string bucket, string key);

        /// <summary>
        /// Gets all key/value pair under the given bucket
        /// if existing, otherwise returns null
        /// </summary>
        /// <param name="key"></param>
        IEnumerable<KeyValuePair<string, string>> GetAll(string key);

        /// <summary>
        /// Removes an entire bucket
        /// </summary>
        /// <param name="bucket"></param>
        bool Remove(string bucket);

        /// <summary>
        /// Removes a key, value pair from a given bucket
        /// </summary>
        /// <param name="bucket"></param>
        /// <param name="key"></param>
        bool Remove(string bucket, string key);

        /// <summary>
        /// Sets a key, value pair in a given bucket
        /// </summary>
        /// <param name="bucket"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        string Set(string bucket, string key, string value);
    }
}
