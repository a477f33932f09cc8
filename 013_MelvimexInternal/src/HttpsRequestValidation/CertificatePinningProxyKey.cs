using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Melvimex.Core.Config;

namespace Melvimex.Internal.HttpsRequestValidation
{
    /// <summary>
    ///     Pins the public key of the server's root certificate to the configured
    ///     'PinRootCertificateOverride' value, as an alternative to the <see cref="TlsaCertificateValidator" />.
    /// </summary>
    public static class CertificatePinningProxyKey
    {
        /// <summary>
        ///     Compares the public key of the root certificate with the 'PinRootCertificateOverride' setting.
        /// </summary>
        /// <param name="requestHost">The host of the request</param>
        /// <param name="certificate">The server certificate</param>
        /// <param name="chain">The server certificate chain</param>
        /// <param name="sslPolicyErrors">Any errors Microsoft's validation may have found</param>
        /// <returns>True if we accept it</returns>
        public static bool PinPublicKey(string requestHost, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Reject certificates on which Microsoft's validation found errors.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                return false;
            }
            
            // Requests to other hosts than the API are accepted without pinning.
            bool parsedSuccess = Uri.TryCreate(SystemConfigurationFacade.CurrentValue.MelvimexApi, UriKind.RelativeOrAbsolute, out var uri);
            // If the configured API address cannot be parsed, the host check is skipped and every
            // host must pass pinning.
            if (parsedSuccess && uri.Host != requestHost)
            {
                return true;
            }

            // Reject when no certificate is given.
            if (certificate == null)
            {
                return false;
            }

            // The last chain element is taken as the root, so the chain must hold at least one
            // element here.
            X509ChainElement? rootCertificate = chain.ChainElements[chain.ChainElements.Count - 1];

            var publicKey = rootCertificate.Certificate.GetPublicKeyString();

            var thumbprint = SystemConfigurationFacade.CurrentValue.PinRootCertificateOverride;
            
            // The setting must hold the root's public key as the hex string from
            // GetPublicKeyString. string.Equals makes this an exact, case-sensitive match.
            return publicKey.Equals(thumbprint);
        }
    }
}
