/*
 * Lowercases and trims the stored string, hashes its UTF-8 bytes, and keeps the first hashLength
 * hex characters. Returns null for a null algorithm, a non-positive length, or any exception.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Melvimex.Analytics;

public class HashableValue
{
    private readonly string _value;

    public HashableValue(string? valueToHash)
    {
        _value = valueToHash;
    }

    public string? GetHashValue(HashAlgorithm hashAlgorithm, int hashLength)
    {
        string? hashValue = null;

        if(hashAlgorithm != null && hashLength > 0)
        {
            try
            {
                var value = _value.ToLowerInvariant().Trim();

                var saltedBytes = Encoding.UTF8.GetBytes(value);

                var hashedBytes = hashAlgorithm.ComputeHash(saltedBytes);

                foreach (var hashedbytesString in hashedBytes.Select(h => h.ToString("x2")))
                    hashValue += hashedbytesString;

                // SHA-512 gives 64 bytes, or 128 hex characters, so a length of 12 keeps the first
                // six bytes.
                hashValue = hashValue.Substring(0, hashLength);
            }
            catch
            {
            }
        }

        return hashValue;
    }
}
