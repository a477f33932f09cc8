/*
 * Acts as a certificate validation callback. It derives the request host from the sender, then
 * uses the pinning check when a pinned root key override is configured and TLSA validation
 * otherwise. The result of the latest call is kept in a static property.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Melvimex.Common;
using Melvimex.Core.Config;

namespace Melvimex.Internal.HttpsRequestValidation
{
    public static class CertificateSelector
    {
        /// <summary>
        /// Resolved once from the MelvimexCore service locator when the class is first used.
        /// </summary>
        private static ITlsaCertificateValidator _tlsaCertificateValidator = MelvimexCore.Get<ITlsaCertificateValidator>();

        /// <summary>
        /// Shared by all requests and threads; it holds whichever validation finished last.
        /// </summary>
        public static bool IsCertificateValid { get; private set; }

        public static bool PinPublicKey(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors
            )
        {
            var host = CreateRequestHost(sender);
            // If we have got proxy certificate use proxy 
            IsCertificateValid = string.IsNullOrWhiteSpace(SystemConfigurationFacade.CurrentValue
                .PinRootCertificateOverride)
                ? _tlsaCertificateValidator.PerformTlsaValidation(host, certificate, chain, sslPolicyErrors)
                : CertificatePinningProxyKey.PinPublicKey(host, certificate, chain, sslPolicyErrors);
            return IsCertificateValid;
        }

        /// <summary>
        /// A string sender is the host itself and an HttpWebRequest gives its Host value; any other
        /// sender yields null, which the validators treat as a host other than the API host.
        /// </summary>
        private static string CreateRequestHost(object sender)
        {
            if (sender is string s)
            {
                return s.ToString();
            }

            if (sender is HttpWebRequest request)
            {
                return request.Host;
            }

            return null;
        }

    }
}
