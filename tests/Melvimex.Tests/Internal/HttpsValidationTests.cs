/*
 * Tests the certificate callback's TLSA matching and root-key pinning on a throwaway PKI made with
 * BouncyCastle. MelvimexCoreGlobals is an xUnit collection that runs these tests one at a time,
 * and its Use method puts a logger and a fixed options monitor into the process-wide MelvimexCore
 * locator. The test class issues, once as static fields, a CA root and two leaf certificates with
 * the same subject but different keys. Each test instance installs a fresh DANE collector that
 * logs lookups and returns whatever records the test added. Validate runs one record through the
 * stored-record round trip and TlsaValidation, while the other tests call
 * CertificateSelector.PinPublicKey directly.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DnsClient;
using DnsClient.Protocol;
using Melvimex.Common;
using Melvimex.Configuration;
using Melvimex.Internal;
using Melvimex.Internal.HttpsRequestValidation;
using Melvimex.Security;
using Melvimex.Validation.Dane;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Melvimex.Tests.Internal
{
    /// <summary>
    /// The tests here set process-wide MelvimexCore entries (the system configuration, the DANE collector), so they
    /// run on their own.
    /// </summary>
    [CollectionDefinition(nameof(MelvimexCoreGlobals), DisableParallelization = true)]
    public class MelvimexCoreGlobals
    {
        /// <summary>
        /// Returns CurrentValue for any name; OnChange registers nothing, so no change listener
        /// ever fires.
        /// </summary>
        private sealed class FixedOptions : IOptionsMonitor<SystemConfiguration>
        {
            public SystemConfiguration CurrentValue { get; set; } = new SystemConfiguration();
            public SystemConfiguration Get(string name) => CurrentValue;
            public IDisposable OnChange(Action<SystemConfiguration, string> listener) => null;
        }

        /// <summary>
        /// One shared instance: Use only swaps its CurrentValue, so code that already fetched the
        /// monitor still sees the latest configuration.
        /// </summary>
        private static readonly FixedOptions Options = new FixedOptions();

        /// <summary>Registers what the locator holds at start-up (ContainerBuilder) and sets the configuration the code reads.</summary>
        internal static void Use(SystemConfiguration configuration)
        {
#pragma warning disable CS0618
            // The logger is registered only once; later calls keep the first one.
            if (MelvimexCore.Get<Common.Interfaces.ILogger>() == null)
            {
                MelvimexCore.Set<Common.Interfaces.ILogger>(new MelvimexLoggerFacade(NullLoggerFactory.Instance));
            }

            MelvimexCore.Set<IOptionsMonitor<SystemConfiguration>>(Options);
#pragma warning restore CS0618
            Options.CurrentValue = configuration;
        }
    }

    /// <summary>
    /// Part 013: the certificate callback the add-in installs (ApplicationConfiguration.SetCertificatePinning): TLSA (DANE)
    /// validation of the API server's certificate, or pinning of its root key when PinRootCertificateOverride is set.
    /// </summary>
    [Collection(nameof(MelvimexCoreGlobals))]
    public class HttpsValidationTests
    {
        private sealed class PublishedRecords : IDaneCollector
        {
            /// <summary>
            /// Tests add records here; every lookup URL is logged in Lookups so a test can assert
            /// that no DNS query happened.
            /// </summary>
            public readonly List<TLSARecord> Records = new List<TLSARecord>();
            public readonly List<string> Lookups = new List<string>();

            public IEnumerable<TLSARecord> GetTlsaRecords(string tlsaUrl)
            {
                Lookups.Add(tlsaUrl);
                // The same list comes back for any URL.
                return Records;
            }
        }

        private sealed class Pki
        {
            /// <summary>
            /// The private key is kept so the root can sign the leaves; SubjectPublicKeyInfo is the
            /// DER form that the SubjectPublicKeyInfo selector hashes.
            /// </summary>
            public AsymmetricCipherKeyPair Keys;
            public X509Certificate2 Certificate;
            public byte[] SubjectPublicKeyInfo;
        }

        private static readonly SecureRandom Random = new SecureRandom();
        /// <summary>
        /// Static initialisers run in textual order, so Root must come before the leaves, because
        /// Issue reads the issuer's certificate and keys.
        /// </summary>
        private static readonly Pki Root = Issue("CN=Localhost Test Root", null, true);
        private static readonly Pki Server = Issue("CN=api.localhost", Root, false);
        /// <summary>
        /// Same subject and issuer as Server but a new key pair, so only key or certificate
        /// matching can tell the two apart.
        /// </summary>
        private static readonly Pki OtherServer = Issue("CN=api.localhost", Root, false);

        private readonly PublishedRecords _dns = new PublishedRecords();

        public HttpsValidationTests()
        {
            // Every test starts from an unpinned configuration; the pinning test replaces it.
            MelvimexCoreGlobals.Use(new SystemConfiguration { MelvimexApi = "https://api.localhost/api/", MelvimexWebApp = "https://app.localhost/" });
#pragma warning disable CS0618
            // A new collector for each test, so Lookups starts empty.
            MelvimexCore.Set<IDaneCollector>(_dns);
            // As ContainerBuilder registers it; CertificateSelector reads it once, when first used.
            if (MelvimexCore.Get<ITlsaCertificateValidator>() == null)
            {
                // Set only if absent, because the selector reads it once and later replacements
                // would be ignored.
                MelvimexCore.Set<ITlsaCertificateValidator>(new TlsaCertificateValidator());
            }
#pragma warning restore CS0618
        }

        private static Pki Issue(string subject, Pki issuer, bool ca)
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, 1024));
            var keys = generator.GenerateKeyPair();
            var builder = new X509V3CertificateGenerator();
            builder.SetSerialNumber(BigInteger.ProbablePrime(64, Random));
            builder.SetSubjectDN(new X509Name(subject));
            // With no issuer the certificate is self-signed: the issuer name is its own subject,
            // and below it is signed with its own key.
            builder.SetIssuerDN(new X509Name(issuer == null ? subject : issuer.Certificate.Subject));
            // The validity window runs from a day before now to thirty days after, so the
            // certificates are current while the tests run.
            builder.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            builder.SetNotAfter(DateTime.UtcNow.AddDays(30));
            builder.SetPublicKey(keys.Public);
            // A critical BasicConstraints extension; only the root is marked as a CA.
            builder.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(ca));
            var certificate = builder.Generate(new Asn1SignatureFactory("SHA256WITHRSA", (issuer?.Keys ?? keys).Private));
            return new Pki
            {
                Keys = keys,
                Certificate = new X509Certificate2(certificate.GetEncoded()),
                SubjectPublicKeyInfo = certificate.CertificateStructure.SubjectPublicKeyInfo.GetDerEncoded(),
            };
        }

        private static X509Chain ChainOf(Pki server)
        {
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // The root is in no trust store, so an unknown CA is allowed, and ExtraStore lets the
            // chain builder find the root; the result of Build is ignored.
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            chain.ChainPolicy.ExtraStore.Add(Root.Certificate);
            chain.Build(server.Certificate);
            return chain;
        }

        private static TLSARecord Record(ECertificateUsage usage, ESelector selector, EMatchingType matching, byte[] data)
        {
            byte[] associated;
            switch (matching)
            {
                case EMatchingType.Sha256:
                    // For Sha256 and Sha512 the record holds the hash; any other matching type,
                    // such as Full, publishes the bytes themselves.
                    using (var sha = SHA256.Create()) associated = sha.ComputeHash(data);
                    break;
                case EMatchingType.Sha512:
                    using (var sha = SHA512.Create()) associated = sha.ComputeHash(data);
                    break;
                default:
                    associated = data;
                    break;
            }

            // The owner name, class and TTL are fixed; only usage, selector, matching type and
            // data vary between records.
            var info = new ResourceRecordInfo("_443._tcp.app.localhost.", ResourceRecordType.TLSA, QueryClass.IN, 3600, 0);
            // The association data is handed over as Base64.
            return new TLSARecord(info, usage, selector, matching, Convert.ToBase64String(associated));
        }

        /// <summary>
        /// What TlsaCertificateValidator does for each record it stored from the lookup (the stored form rebuilt into a
        /// TLSARecord, checked by TlsaValidation with a CertificateExtractor). The validator's own lookup branch reads
        /// Common.Resources, whose WPF-typed fields do not load under Mono, so it is not run here.
        /// </summary>
        private static bool Validate(TLSARecord published, Pki server, SslPolicyErrors errors = SslPolicyErrors.None)
        {
            // Stored with a TTL of 3600 seconds and the current time, as a lookup result would be.
            var stored = TlsaRecordExtended.CreateTlsaExtendedData(published, 3600, DateTime.Now);
            // Two separate records are rebuilt from the stored form, one for the validation and
            // one for the extractor.
            var validation = new TlsaValidation(stored.ConstructTlsaRecord(), new CertificateExtractor(stored.ConstructTlsaRecord()));
            // The errors argument plays the role of what the platform's normal validation
            // reported.
            return validation.ValidateCertificate(server.Certificate, ChainOf(server), errors);
        }

        [Fact]
        public void Record_matches_the_certificate_or_its_key_by_selector_and_matching_type()
        {
            var usage = ECertificateUsage.DomainIssuedCertificate;
            Assert.True(Validate(Record(usage, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, Server.SubjectPublicKeyInfo), Server));
            // Full selector with Full matching compares the certificate's raw DER bytes directly.
            Assert.True(Validate(Record(usage, ESelector.FullCertificate, EMatchingType.Full, Server.Certificate.RawData), Server));
            Assert.True(Validate(Record(usage, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha512, Server.SubjectPublicKeyInfo), Server));

            // Another server certificate under the same root, and the certificate's hash published as its key's: no match.
            Assert.False(Validate(Record(usage, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, Server.SubjectPublicKeyInfo), OtherServer));
            // The hash of the whole certificate is published under the key selector, so it is
            // compared against the key's hash and fails.
            Assert.False(Validate(Record(usage, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, Server.Certificate.RawData), Server));
        }

        [Fact]
        public void Certificate_usage_decides_which_policy_errors_a_matching_record_may_overrule()
        {
            // DANE-TA: the record names the private root; chain errors (unknown root) are overruled, name errors are not.
            var trustAnchor = Record(ECertificateUsage.TrustAnchorAssertion, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, Root.SubjectPublicKeyInfo);
            Assert.True(Validate(trustAnchor, Server, SslPolicyErrors.RemoteCertificateChainErrors));
            Assert.False(Validate(trustAnchor, Server, SslPolicyErrors.RemoteCertificateNameMismatch));

            // PKIX-EE: the record only narrows what the normal validation already accepts.
            var serviceCertificate = Record(ECertificateUsage.ServiceCertificateConstraint, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, Server.SubjectPublicKeyInfo);
            Assert.True(Validate(serviceCertificate, Server));
            Assert.False(Validate(serviceCertificate, Server, SslPolicyErrors.RemoteCertificateChainErrors));

            // DANE-EE: the named certificate is accepted whatever the normal validation said.
            var domainIssued = Record(ECertificateUsage.DomainIssuedCertificate, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, Server.SubjectPublicKeyInfo);
            Assert.True(Validate(domainIssued, Server, SslPolicyErrors.RemoteCertificateChainErrors | SslPolicyErrors.RemoteCertificateNameMismatch));
        }

        [Fact]
        public void Unpinned_callback_leaves_other_hosts_to_the_normal_validation_and_rejects_a_missing_certificate()
        {
            // A record naming Server's key is published, but the requests below go to
            // cdn.localhost.
            _dns.Records.Add(Record(ECertificateUsage.DomainIssuedCertificate, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, Server.SubjectPublicKeyInfo));
            var cdn = (HttpWebRequest)WebRequest.Create("https://cdn.localhost/logo.png");

            // For this host the callback follows the normal validation: no errors means accepted,
            // even for a certificate that matches no record.
            Assert.True(CertificateSelector.PinPublicKey(cdn, OtherServer.Certificate, ChainOf(OtherServer), SslPolicyErrors.None));
            // Policy errors reject the certificate even though it matches the published record.
            Assert.False(CertificateSelector.PinPublicKey(cdn, Server.Certificate, ChainOf(Server), SslPolicyErrors.RemoteCertificateChainErrors));
            // The selector's static flag reflects the last call, which was rejected.
            Assert.False(CertificateSelector.IsCertificateValid);
            // No TLSA lookup was made for the non-API host.
            Assert.Empty(_dns.Lookups);

            // The sender may be a request or a host name string; a null certificate is refused
            // even with no policy errors.
            Assert.False(CertificateSelector.PinPublicKey("api.localhost", null, null, SslPolicyErrors.None));
        }

        [Fact]
        public void Pinned_root_key_replaces_TLSA_for_the_api_host_only()
        {
            // GetPublicKeyString gives the root's public key as a hex string, which becomes the
            // pin.
            MelvimexCoreGlobals.Use(new SystemConfiguration
            {
                MelvimexApi = "https://api.localhost/api/",
                MelvimexWebApp = "https://app.localhost/",
                PinRootCertificateOverride = Root.Certificate.GetPublicKeyString(),
            });
            // The only record names OtherServer's key, so Server could pass below only if the TLSA
            // records were skipped.
            _dns.Records.Add(Record(ECertificateUsage.DomainIssuedCertificate, ESelector.SubjectPublicKeyInfo, EMatchingType.Sha256, OtherServer.SubjectPublicKeyInfo));

            // Any server certificate under the pinned root passes; the TLSA records are not consulted.
            Assert.True(CertificateSelector.PinPublicKey("api.localhost", Server.Certificate, ChainOf(Server), SslPolicyErrors.None));
            Assert.Empty(_dns.Lookups);
            // The normal validation must still pass.
            Assert.False(CertificateSelector.PinPublicKey("api.localhost", Server.Certificate, ChainOf(Server), SslPolicyErrors.RemoteCertificateChainErrors));
            // Pinning still refuses a missing certificate.
            Assert.False(CertificateSelector.PinPublicKey("api.localhost", null, null, SslPolicyErrors.None));

            // A chain that ends in another root fails; other hosts are not pinned.
            var selfSigned = Issue("CN=api.localhost", null, true);
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // Built without ExtraStore, this chain's root is the self-signed certificate itself,
            // whose key differs from the pinned one.
            chain.Build(selfSigned.Certificate);
            Assert.False(CertificateSelector.PinPublicKey("api.localhost", selfSigned.Certificate, chain, SslPolicyErrors.None));
            // The same chain passes for an unpinned host because no policy errors are reported.
            Assert.True(CertificateSelector.PinPublicKey("cdn.localhost", selfSigned.Certificate, chain, SslPolicyErrors.None));
        }
    }
}
