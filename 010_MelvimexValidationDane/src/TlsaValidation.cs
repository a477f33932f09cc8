/*
 * Decides the outcome of a TLS certificate callback from one TLSA record by running the
 * extractor's three stages in order and checking whether any result equals the record's
 * association data. When there is no record, or a stage returns nothing because a record field is
 * unsupported, it logs this and falls back to the plain platform result of no SSL policy errors. A
 * null from certificate selection is a hard rejection.
 */
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DnsClient.Protocol;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Validation.Dane
{
    public class TlsaValidation
    {
        private readonly ICertificateExtractor _certificateExtraction;
        private readonly TLSARecord _tlsaRecord;

        public TlsaValidation(TLSARecord tlsaRecord, ICertificateExtractor certificateExtraction)
        {
            _tlsaRecord = tlsaRecord;
            _certificateExtraction = certificateExtraction;
        }

        public bool ValidateCertificate(X509Certificate certificate, X509Chain certificateChain, SslPolicyErrors sslPolicyErrors)
        {
            if (_tlsaRecord == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"No TLSA RR obtained", ELogLevel.Info);
                return sslPolicyErrors == SslPolicyErrors.None;
            }

            // Null means the usage forbids these policy errors, and empty means the usage value is
            // unknown.
            var certificateToUse = _certificateExtraction.GetCorrectCertificate(certificate, certificateChain, sslPolicyErrors);

            if (certificateToUse == null)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"SslPolicy error {sslPolicyErrors} not allowed with TLSA RR certificate usage {_tlsaRecord.CertificateUsage}", ELogLevel.Info);
                return false;
            }

            if (!certificateToUse.Any())
            {
                MelvimexCore.Get<ILogger>().LogMessage($"TLSA RR certificate usage not supported value {_tlsaRecord.CertificateUsage}", ELogLevel.Info);
                return sslPolicyErrors == SslPolicyErrors.None;
            }

            var dataToUse = _certificateExtraction.GetCorrectDataBasedOnSelector(certificateToUse);

            if (!dataToUse.Any())
            {
                MelvimexCore.Get<ILogger>().LogMessage($"TLSA RR selector not supported value {_tlsaRecord.Selector}", ELogLevel.Info);
                return sslPolicyErrors == SslPolicyErrors.None;
            }

            var dataConvertedBasedOnMatchingType = _certificateExtraction.AdjustForMatchingType(dataToUse);

            if (!dataConvertedBasedOnMatchingType.Any())
            {
                MelvimexCore.Get<ILogger>().LogMessage($"TLSA RR matching type not supported value {_tlsaRecord.MatchingType}", ELogLevel.Info);
                return sslPolicyErrors == SslPolicyErrors.None;
            }

            // String equality is ordinal and case-sensitive, so the record data must be Base64 in
            // the same form. One matching certificate in the chain is enough.
            return dataConvertedBasedOnMatchingType.Any(k => k == _tlsaRecord.CertificateAssociationData);
        }
    }
}
