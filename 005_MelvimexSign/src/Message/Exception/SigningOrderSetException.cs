/*
 * Exception for a failed signing order update. A null message falls back to the default text, and
 * an inner exception may be attached.
 */
using System.ComponentModel;

namespace Melvimex.Sign.Message.Exception
{
    [Localizable(false)]
    public class SigningOrderSetException : System.Exception
    {
        private const string DefaultMessage = "Setting signing order failed";

        public SigningOrderSetException(string message = null, System.Exception innerException = null) : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
