/*
 * Makes self-signed P-256 certificates with BouncyCastle, builds TLSA records as DnsClient returns
 * them, and runs the certificate extractor over them. Matches picks the certificate that the
 * record's usage allows for the given policy errors, takes the bytes its selector names,
 * transforms them as its matching type says, and checks the record's association data against the
 * result. The tests cover DANE-EE with public-key and full-certificate data, SHA-256 and SHA-512
 * matching, and how the PKIX and trust-anchor usages react to policy errors.
 */
using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DnsClient;
using DnsClient.Protocol;
using Melvimex.Validation.Dane;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;
using X509Certificate = System.Security.Cryptography.X509Certificates.X509Certificate;

namespace Melvimex.Tests.Foundation
{
    /// <summary>
    /// DANE (part 010): a server certificate checked against TLSA data made here, as DNS (DnsClient) delivers it.
    /// </summary>
    public class DaneValidationTests
    {
        /// <summary>
        /// Issuer and subject are the same name and the key signs its own certificate, so it is
        /// self-signed; the method returns the .NET certificate and the DER of its
        /// SubjectPublicKeyInfo, the bytes selector 1 covers.
        /// </summary>
        private static (X509Certificate Certificate, byte[] SubjectPublicKeyInfo) CreateCertificate(string name)
        {
            var keyGenerator = new ECKeyPairGenerator();
            keyGenerator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            var keyPair = keyGenerator.GenerateKeyPair();

            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            generator.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=" + name));
            generator.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=" + name));
            // Valid from a day ago to a day ahead, so the certificate is current whenever the test
            // runs.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(keyPair.Public);
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHECDSA", keyPair.Private));

            return (new X509Certificate(certificate.GetEncoded()), certificate.CertificateStructure.SubjectPublicKeyInfo.GetDerEncoded());
        }

        /// <summary>
        /// A TLSA record as DnsClient parses it from DNS, turned into the record the validation reads.
        /// </summary>
        private static TLSARecord Tlsa(byte usage, byte selector, byte matchingType, byte[] data)
        {
            // The record length is the data plus three bytes for the usage, selector and
            // matching-type fields; the owner name has the TLSA form of port and protocol labels
            // under the host.
            var info = new ResourceRecordInfo("_443._tcp.localhost.", ResourceRecordType.TLSA, QueryClass.IN, 3600, data.Length + 3);
            // Passed through TLSARecords so the record is converted the same way records from a
            // DNS answer are.
            return new DnsResourceRecord[] { new TlsaRecord(info, usage, selector, matchingType, data) }.TLSARecords().Single();
        }

        private static bool Matches(TLSARecord record, X509Certificate certificate, SslPolicyErrors errors)
        {
            var extractor = new CertificateExtractor(record);
            // A null result means the usage refuses the certificate for these errors, and nothing
            // is compared.
            var certificates = extractor.GetCorrectCertificate(certificate, new X509Chain(), errors);
            return certificates != null
                && extractor.AdjustForMatchingType(extractor.GetCorrectDataBasedOnSelector(certificates)).Contains(record.CertificateAssociationData);
        }

        [Fact]
        public void Certificate_matches_the_sha256_of_its_public_key()
        {
            var (certificate, subjectPublicKeyInfo) = CreateCertificate("localhost");
            // A second certificate with a new key pair must not match the first one's hash.
            var (other, _) = CreateCertificate("localhost");
            byte[] hash;
            using (var sha256 = SHA256.Create())
            {
                hash = sha256.ComputeHash(subjectPublicKeyInfo);
            }

            // Usage 3, selector 1 and matching type 1, which the asserts below read back as
            // domain-issued certificate, public key info and SHA-256.
            var record = Tlsa(3, 1, 1, hash);

            Assert.Equal(ECertificateUsage.DomainIssuedCertificate, record.CertificateUsage);
            Assert.Equal(ESelector.SubjectPublicKeyInfo, record.Selector);
            Assert.Equal(EMatchingType.Sha256, record.MatchingType);
            Assert.True(Matches(record, certificate, SslPolicyErrors.None));
            // DANE-EE stands on its own: errors of the PKIX checks don't matter.
            Assert.True(Matches(record, certificate, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.False(Matches(record, other, SslPolicyErrors.None));
        }

        [Fact]
        public void Certificate_matches_its_full_data_and_its_sha512()
        {
            var (certificate, _) = CreateCertificate("localhost");
            byte[] sha512;
            using (var hash = SHA512.Create())
            {
                sha512 = hash.ComputeHash(certificate.GetRawCertData());
            }

            // Matching type 0 compares the full DER certificate as it is and type 2 its SHA-512;
            // the same SHA-512 under type 1 (SHA-256) must fail.
            Assert.True(Matches(Tlsa(3, 0, 0, certificate.GetRawCertData()), certificate, SslPolicyErrors.None));
            Assert.True(Matches(Tlsa(3, 0, 2, sha512), certificate, SslPolicyErrors.None));
            Assert.False(Matches(Tlsa(3, 0, 1, sha512), certificate, SslPolicyErrors.None));
        }

        [Fact]
        public void Pkix_usages_refuse_certificates_with_policy_errors()
        {
            var (certificate, _) = CreateCertificate("localhost");
            // Usage 1 (PKIX-EE) needs the certificate to pass the platform's checks, so a name
            // mismatch refuses it.
            var record = Tlsa(1, 0, 0, certificate.GetRawCertData());

            Assert.True(Matches(record, certificate, SslPolicyErrors.None));
            Assert.False(Matches(record, certificate, SslPolicyErrors.RemoteCertificateNameMismatch));
            // Usage 0 (PKIX-TA) gives no certificate when there are chain errors.
            Assert.Null(new CertificateExtractor(Tlsa(0, 0, 0, certificate.GetRawCertData()))
                .GetCorrectCertificate(certificate, new X509Chain(), SslPolicyErrors.RemoteCertificateChainErrors));
            // A trust anchor may stand outside the local trust store, but the name must still match.
            Assert.Null(new CertificateExtractor(Tlsa(2, 0, 0, certificate.GetRawCertData()))
                .GetCorrectCertificate(certificate, new X509Chain(), SslPolicyErrors.RemoteCertificateNameMismatch));
        }
    }
}
