/*
 * Lowercases and trims the stored string, hashes its UTF-8 bytes with the caller's algorithm, and
 * returns the first hashLength hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace Melvimex.Security
{
	public class HashableValue
	{
		private readonly string _value;

		public HashableValue(string valueToHash)
		{
			_value = valueToHash;
		}

		public string GetHashValue(HashAlgorithm hashAlgorithm, int hashLength)
		{
			string result = null;
			// A null algorithm or non-positive length yields null.
			if (hashAlgorithm != null && hashLength > 0)
			{
				if (_value == null)
				{
					return null;
				}
				// " Alpha " and "alpha" hash alike.
				string s = _value.ToLowerInvariant().Trim();
				byte[] bytes = Encoding.UTF8.GetBytes(s);
				byte[] hash = hashAlgorithm.ComputeHash(bytes);
				byte[] hashBytes = hash;
				foreach (byte b in hashBytes)
				{
					result += b.ToString("x2");
				}
				// Each byte gives two hex digits, so SHA-256 yields 64; a longer hashLength makes
				// Substring throw.
				result = result?.Substring(0, hashLength);
			}
			return result;
		}
	}
}
