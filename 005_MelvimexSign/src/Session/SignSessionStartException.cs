using System.ComponentModel;

namespace Melvimex.Sign.Session
{
    /// <summary>
    /// A sign session could not be started for a draft.
    /// </summary>
    [Localizable(false)]
    public class SignSessionStartException : System.Exception
    {
        private const string DefaultMessage = "Starting the sign session failed";

        public SignSessionStartException(string message = null, System.Exception innerException = null) : base(message ?? DefaultMessage, innerException)
        {
        }
    }
}
