/*
 * Turns the certificates from a TLS handshake into the strings a TLSA record is compared against,
 * in three steps chosen by the record's fields. GetCorrectCertificate uses the certificate usage
 * and the SSL policy errors to pick the leaf or the whole chain, or returns null to reject.
 * GetCorrectDataBasedOnSelector reduces each certificate to its full DER bytes or its
 * SubjectPublicKeyInfo. AdjustForMatchingType Base64-encodes those bytes, either raw or hashed.
 * Each step returns an empty sequence for a field value it does not handle, and results are lazy,
 * so no work is done until they are enumerated.
 */
using DnsClient.Protocol;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.IO;
using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace Melvimex.Validation.Dane
{
    public class CertificateExtractor : ICertificateExtractor
    {
        /// <summary>
        /// Supplies the usage, selector and matching type that choose every branch below, and stays
        /// fixed for the instance.
        /// </summary>
        private readonly TLSARecord _tlsaRecord;

        public CertificateExtractor(TLSARecord tlsaRecord)
        {
            _tlsaRecord = tlsaRecord;
        }

        public IEnumerable<string> AdjustForMatchingType(IEnumerable<byte[]> dataToUse)
        {
            switch (_tlsaRecord.MatchingType)
            {
                case EMatchingType.Full:
                    // A full match keeps the exact bytes, Base64-encoded so they can be compared
                    // as strings.
                    return dataToUse.Select(d => Convert.ToBase64String(d));
                case EMatchingType.Sha256:
                    return dataToUse.Select(d =>
                    {
                        // Each item gets its own hash object, which is disposed once that item's
                        // Base64 hash is produced.
                        using (var sha256 = SHA256.Create())
                        {
                            var hashBytes = sha256.ComputeHash(d);
                            return Convert.ToBase64String(hashBytes);
                        }
                    });
                case EMatchingType.Sha512:
                    return dataToUse.Select(d =>
                    {
                        using (var sha512 = SHA512.Create())
                        {
                            var hashBytes = sha512.ComputeHash(d);
                            return Convert.ToBase64String(hashBytes);
                        }
                    });
                default:
                    return Enumerable.Empty<string>();
            }
        }

        public IEnumerable<X509Certificate> GetCorrectCertificate(X509Certificate certificate, X509Chain certificateChain, SslPolicyErrors sslPolicyErrors)
        {
            switch (_tlsaRecord.CertificateUsage)
            {
                case ECertificateUsage.CaConstraint:
                    // This usage needs a clean platform validation, and any policy error yields
                    // null, which the caller treats as a rejection. Every chain element, starting
                    // with the leaf, is a candidate.
                    return sslPolicyErrors == SslPolicyErrors.None ? certificateChain.ChainElements.Cast<X509ChainElement>().Select(x => x.Certificate) : null;
                case ECertificateUsage.ServiceCertificateConstraint:
                    return sslPolicyErrors == SslPolicyErrors.None ? new List<X509Certificate> { certificate }.AsEnumerable() : null;
                case ECertificateUsage.TrustAnchorAssertion:
                    // OR-ing in the chain-error flag and comparing leaves two accepted inputs:
                    // None, or chain errors alone. A name mismatch or a missing certificate still
                    // gives null.
                    return (sslPolicyErrors | SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors ? certificateChain.ChainElements.Cast<X509ChainElement>().Select(x => x.Certificate) : null;
                case ECertificateUsage.DomainIssuedCertificate:
                    // Policy errors are ignored here, so only the TLSA match decides the result.
                    return new List<X509Certificate> { certificate }.AsEnumerable();
                default:
                    return Enumerable.Empty<X509Certificate2>();
            }
        }

        public IEnumerable<byte[]> GetCorrectDataBasedOnSelector(IEnumerable<X509Certificate> certificateToUse)
        {
            switch (_tlsaRecord.Selector)
            {
                case ESelector.FullCertificate:
                    return certificateToUse.Select(c => c.GetRawCertData()); 
                case ESelector.SubjectPublicKeyInfo:
                    return certificateToUse.Select(c =>
                    {
                        // Converts the certificate to a BouncyCastle certificate and re-encodes
                        // its public key as a DER SubjectPublicKeyInfo structure.
                        var mySub = DotNetUtilities.FromX509Certificate(c).GetPublicKey();
                        SubjectPublicKeyInfo value = SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(mySub);
                        return value.GetDerEncoded();
                    });            
                default:
                    return Enumerable.Empty<byte[]>();
            }
        }
    }
}
