/*
 * Immutable trusted-client check result. TrustedClientService gives a null token whenever the
 * status is Invalid.
 */
namespace Melvimex.Core.Authentication.Model
{
    public class TrustedClientVerification
    {
        public TrustedClientStatus Status { get; }
        public string Token { get; }

        public TrustedClientVerification(TrustedClientStatus status, string token)
        {
            Status = status;
            Token = token;
        }
    }
}
