/*
 * Thrown by SecureDataEncryptor.Encrypt when the key or the data is null, empty or whitespace,
 * wrapping an ArgumentNullException.
 */
using System.ComponentModel;

namespace Melvimex.Core.Security.Exception;

[Localizable(false)]
public class SecureDataEncryptionException : System.Exception
{
    public SecureDataEncryptionException(string message, System.Exception innerException = null)
        : base(message, innerException)
    {
    }
}
