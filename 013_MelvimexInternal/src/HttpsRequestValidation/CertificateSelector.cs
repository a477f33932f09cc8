using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Melvimex.Core.Config;

namespace Melvimex.Internal.HttpsRequestValidation
{
    /// <summary>
    /// This is the certificate callback entry point that picks TLSA validation or root-key pinning
    /// for each request.
    /// </summary>
    public static class CertificateSelector
    {
        /// <summary>
        ///     Instance of the TLSA certificate validator
        /// </summary>
        private static readonly ITlsaCertificateValidator _tlsaCertificateValidator = Common.MelvimexCore.Get<ITlsaCertificateValidator>();

        /// <summary>
        ///     Boolean value whether the certificate is validated
        /// </summary>
        public static bool IsCertificateValid { get; private set; }

        /// <summary>
        ///     Validates the server certificate with the TLSA records, or with the pinned root key when one is configured
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="certificate">The server certificate</param>
        /// <param name="chain">The server certificate chain</param>
        /// <param name="sslPolicyErrors">Any errors Microsoft's validation may have found</param>
        /// <returns>True if we accept it</returns>
        public static bool PinPublicKey(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // An empty or whitespace override selects TLSA validation, and any other value
            // switches to pinning the root key.
            IsCertificateValid = string.IsNullOrWhiteSpace(SystemConfigurationFacade.CurrentValue.PinRootCertificateOverride)
                ? _tlsaCertificateValidator.PerformTlsaValidation(CreateRequestHost(sender), certificate, chain, sslPolicyErrors)
                : CertificatePinningProxyKey.PinPublicKey(CreateRequestHost(sender), certificate, chain, sslPolicyErrors);
            // The property is static, so it reflects only the most recent validation across all
            // requests.
            return IsCertificateValid;
        }

        /// <summary>
        /// Only a host string or an HttpWebRequest yields a host. Any other sender, including null,
        /// gives null, which never equals the API host and so is handled as a non-API request.
        /// </summary>
        private static string? CreateRequestHost(object? sender)
        {
            switch (sender)
            {
                case string stringSender:
                    return stringSender.ToString();
                default:
                    return sender is not HttpWebRequest request ? null : request.Host;
            }
        }
    }
}
