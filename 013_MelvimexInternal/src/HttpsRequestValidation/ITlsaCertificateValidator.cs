/*
 * Contract for checking a host's server certificate, its chain and its TLS policy errors against
 * TLSA records, and for deciding when those records should be fetched.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Melvimex.Internal.HttpsRequestValidation
{
    public interface ITlsaCertificateValidator
    {
        bool PerformTlsaValidation(string requestHost, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors);

        bool ShouldObtainTlsaRecords(System.DateTime currentDateTime);
    }
}
