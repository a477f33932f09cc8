/*
 * Hashes a HashableValue with one shared SHA-512 instance, truncated to 12 hex characters. A null
 * input yields null, and an exception escaping hashing yields an empty string.
 */
using System;
using System.Security.Cryptography;

namespace Melvimex.Analytics;

public class AnalyticsHashing : IAnalyticsHashing
{
    private const int HASH_LENGTH = 12;

    private readonly HashAlgorithm _hashAlgorithm;

    public AnalyticsHashing()
    {
        _hashAlgorithm = SHA512.Create();
    }

    public string? HashValuesAsNeeded(HashableValue hashableValue)
    {
        if (hashableValue == null)
            return null;
        try
        {
            var hashValue = hashableValue.GetHashValue(_hashAlgorithm, HASH_LENGTH);

            return hashValue;
        }
        catch (Exception)
        {
        }

        return string.Empty;
    }
}
