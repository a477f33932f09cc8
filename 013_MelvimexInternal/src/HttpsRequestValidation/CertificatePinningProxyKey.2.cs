/*
 * Accepts or rejects a TLS server certificate by comparing the public key of the last chain
 * element with a configured pinned key. A platform policy error always rejects the certificate.
 * Once the platform reports no errors, hosts other than the configured API host are accepted
 * without the pin check.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Melvimex.Core.Config;

namespace Melvimex.Internal.HttpsRequestValidation
{
    public static class CertificatePinningProxyKey
    {
        public static bool PinPublicKey(
            string requestHost,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                return false;
            }

            // Only the configured API host is pinned; if the setting doesn't parse as a URI, this
            // step is skipped and every host goes through the pin check.
            if (Uri.TryCreate(SystemConfigurationFacade.CurrentValue.MelvimexApi, UriKind.RelativeOrAbsolute,
                    out var customUri))
            {
                if (customUri.Host != requestHost)
                    return true;
            }

            if (certificate == null)
            {
                return false;
            }

            // Chain elements run from the server certificate up to the root, so Last() is the top
            // of the built chain.
            var pinnedCertificate = chain.ChainElements.Cast<X509ChainElement>().Last();

            var actualPublicKey = pinnedCertificate.Certificate.GetPublicKeyString();
            var pinnedPublicKey = SystemConfigurationFacade.CurrentValue.PinRootCertificateOverride;

            // Both keys are hex strings, compared with exact, case-sensitive equality.
            return actualPublicKey.Equals(pinnedPublicKey);
        }
    }
}
