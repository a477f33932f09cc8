/*
 * Produces short hash strings by passing one SHA-512 instance and a fixed length of 12 to each
 * hashable value.
 */
using System.Security.Cryptography;

namespace Melvimex.Security
{
    public class HashValueProvider : IHashValueProvider
    {
        private const int HASH_LENGTH = 12;
        private readonly HashAlgorithm _hashAlgorithm;

        public HashValueProvider()
        {
            _hashAlgorithm = SHA512.Create();
        }

        public string? GetHashValue(HashableValue hashableValue)
        {
            // Null input returns null and never touches the algorithm.
            return hashableValue?.GetHashValue(_hashAlgorithm, HASH_LENGTH);
        }
    }
}
