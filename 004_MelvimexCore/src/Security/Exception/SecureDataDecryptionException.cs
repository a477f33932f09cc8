/*
 * Thrown by SecureDataEncryptor.Decrypt for bad input, missing entropy or a failed unprotect,
 * optionally wrapping the underlying exception.
 */
using System.ComponentModel;

namespace Melvimex.Core.Security.Exception;

[Localizable(false)]
public class SecureDataDecryptionException : System.Exception
{
    public SecureDataDecryptionException(string message, System.Exception innerException = null)
        : base(message, innerException)
    {
    }
}
