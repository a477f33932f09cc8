/*
 * Replaces each email-like substring of a log message with the uppercase hex SHA-256 hash of its
 * ASCII bytes. Addresses are therefore not written out, yet equal addresses still produce equal
 * text across lines.
 */
namespace Melvimex.Extensions.Logging.Log4Net;

using System.Security.Cryptography;
using System.Text.RegularExpressions;

internal class SensitiveDataProcessor : ISensitiveDataProcessor
{
    private static readonly Regex _emailRegex = new("\\w+([-+.]\\w+)*@\\w+([-.]\\w+)*\\.\\w+([-.]\\w+)*", RegexOptions.IgnoreCase);

    public string Process(string message)
    {
        try
        {
            foreach (Match match in _emailRegex.Matches(message))
            {
                // String.Replace swaps every occurrence at once. If an exception is thrown, the
                // partly replaced message is returned.
                message = message.Replace(match.Value, CalculateSHA256Hash(match.Value));
            }
        }
        catch
        {
            // Protect against regex timeout.
        }

        return message;
    }

    public static string CalculateSHA256Hash(string s)
    {
        if (string.IsNullOrWhiteSpace(s))
        {
            return string.Empty;
        }

        using var sha256 = SHA256.Create();
        byte[] byteValue = System.Text.Encoding.ASCII.GetBytes(s);
        byte[] byteHash = sha256.ComputeHash(byteValue);
        var stringBuilder = new System.Text.StringBuilder(byteHash.Length * 2);

        foreach (byte b in byteHash)
        {
            // Two hex digits per byte give a 64-character result.
            stringBuilder.Append(b.ToString("X2"));
        }

        return stringBuilder.ToString();
    }
}
