/*
 * Three stages of TLSA matching: pick certificates by usage, reduce them to bytes by selector,
 * then encode or hash them by matching type. Each stage takes the previous stage's output.
 */
using DnsClient.Protocol;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Melvimex.Validation.Dane
{
    public interface ICertificateExtractor
    {
        IEnumerable<X509Certificate> GetCorrectCertificate(X509Certificate certificate, X509Chain certificateChain, SslPolicyErrors sslPolicyErrors);
        IEnumerable<byte[]> GetCorrectDataBasedOnSelector(IEnumerable<X509Certificate> certificateToUse);
        IEnumerable<string> AdjustForMatchingType(IEnumerable<byte[]> dataToUse);
    }
}
