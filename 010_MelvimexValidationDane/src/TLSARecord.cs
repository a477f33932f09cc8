using System;
using System.Collections.Generic;
using System.Linq;

namespace DnsClient.Protocol
{
    /// <summary>
    /// A TLSA resource record (RFC 6698) as the DANE validation reads it: the three fields as enums and the
    /// certificate association data as Base64 text, so it compares directly with the Base64 text that
    /// <see cref="Melvimex.Validation.Dane.CertificateExtractor"/> computes from a certificate.
    /// Built from DnsClient's own <see cref="TlsaRecord"/> by <see cref="TLSARecordExtensions.TLSARecords"/>.
    /// It stands in the namespace its callers import for it (DANE part and Melvimex.Security.TlsaRecordExtended).
    /// </summary>
    public class TLSARecord : ResourceRecordInfo
    {
        public TLSARecord(ResourceRecordInfo info, ECertificateUsage certificateUsage, ESelector selector, EMatchingType matchingType, string certificateAssociationData)
            : base(info.DomainName, info.RecordType, info.RecordClass, info.TimeToLive, info.RawDataLength)
        {
            CertificateUsage = certificateUsage;
            Selector = selector;
            MatchingType = matchingType;
            CertificateAssociationData = certificateAssociationData;
        }

        public ECertificateUsage CertificateUsage { get; }

        public ESelector Selector { get; }

        public EMatchingType MatchingType { get; }

        /// <summary>
        /// The certificate association data, Base64 encoded.
        /// </summary>
        public string CertificateAssociationData { get; }
    }

    /// <summary>
    /// TLSA certificate usage field (RFC 6698, 2.1.1).
    /// </summary>
    public enum ECertificateUsage : byte
    {
        CaConstraint = 0,
        ServiceCertificateConstraint = 1,
        TrustAnchorAssertion = 2,
        DomainIssuedCertificate = 3
    }

    /// <summary>
    /// TLSA selector field (RFC 6698, 2.1.2).
    /// </summary>
    public enum ESelector : byte
    {
        FullCertificate = 0,
        SubjectPublicKeyInfo = 1
    }

    /// <summary>
    /// TLSA matching type field (RFC 6698, 2.1.3).
    /// </summary>
    public enum EMatchingType : byte
    {
        Full = 0,
        Sha256 = 1,
        Sha512 = 2
    }

    public static class TLSARecordExtensions
    {
        /// <summary>
        /// The TLSA records among <paramref name="records"/>, as <see cref="TLSARecord"/>.
        /// </summary>
        public static IEnumerable<TLSARecord> TLSARecords(this IEnumerable<DnsResourceRecord> records)
        {
            return records.OfType<TlsaRecord>().Select(r => new TLSARecord(
                new ResourceRecordInfo(r.DomainName, r.RecordType, r.RecordClass, r.InitialTimeToLive, r.RawDataLength),
                (ECertificateUsage)r.CertificateUsage,
                (ESelector)r.Selector,
                (EMatchingType)r.MatchingType,
                Convert.ToBase64String(r.CertificateAssociationData.ToArray())));
        }
    }
}
