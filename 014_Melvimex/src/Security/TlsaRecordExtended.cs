/*
 * Copies the fields of a DnsClient TLSA record into a class with settable properties and adds an
 * expiration time. It can also rebuild a TLSARecord from those properties, so a record can be held
 * and later turned back into the library type.
 */
using System;
using DnsClient;
using DnsClient.Protocol;

namespace Melvimex.Security
{
    public class TlsaRecordExtended
    {
        public string CertificateAssociationData { get; set; }
        public ECertificateUsage CertificateUsage { get; set; }
        public string DomainName { get; set; }
        public DateTime ExpirationDate { get; set; }
        public EMatchingType MatchingType { get; set; }
        public QueryClass QueryClass { get; set; }
        public int RawDataLength { get; set; }
        public ResourceRecordType ResourceRecordType { get; set; }
        public ESelector Selector { get; set; }
        public int TimeToLive { get; set; }

        /// <summary>
        /// Expiry is now plus the given TTL in seconds: 12:00:00 with timeToLive 300 gives
        /// 12:05:00. The stored TTL comes from the argument, not from the record.
        /// </summary>
        public static TlsaRecordExtended CreateTlsaExtendedData(TLSARecord tlsaRecord, int timeToLive, DateTime now)
        {
            return new TlsaRecordExtended()
            {
                CertificateUsage = tlsaRecord.CertificateUsage,
                Selector = tlsaRecord.Selector,
                MatchingType = tlsaRecord.MatchingType,
                CertificateAssociationData = tlsaRecord.CertificateAssociationData,
                DomainName = tlsaRecord.DomainName,
                ResourceRecordType = tlsaRecord.RecordType,
                QueryClass = tlsaRecord.RecordClass,
                TimeToLive = timeToLive,
                RawDataLength = tlsaRecord.RawDataLength,
                ExpirationDate = now + TimeSpan.FromSeconds(timeToLive)
            };
        }

        public TLSARecord ConstructTlsaRecord()
        {
            // ExpirationDate is not passed back, so the rebuilt record carries only the stored
            // TTL, header fields and association data.
            return new TLSARecord(new ResourceRecordInfo(DomainName, ResourceRecordType, QueryClass, TimeToLive, RawDataLength),
                CertificateUsage, Selector, MatchingType, CertificateAssociationData);
        }
    }
}
