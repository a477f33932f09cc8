/*
 * Validates certificates for the API host against DANE TLSA records looked up in DNS for the
 * configured web app. Those records are cached in static state shared by every instance. Each
 * validation takes a lock, refreshes the record list when ShouldObtainTlsaRecords says so, and
 * accepts the certificate if any record validates it. With no records held, the platform's own
 * policy result decides. The time of the last empty lookup is saved in system configuration, so
 * empty lookups repeat only after a set interval.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using DnsClient.Protocol;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Security;
using Melvimex.Validation.Dane;

namespace Melvimex.Internal.HttpsRequestValidation
{
    public class TlsaCertificateValidator : ITlsaCertificateValidator
    {
        /// <summary>
        /// Serialises validations, so a DNS lookup and the replacement of the record list never run
        /// concurrently.
        /// </summary>
        private static readonly object _tlsaValidationLock = new object();
        /// <summary>
        /// Set after each lookup attempt, including one that failed, and cleared by Reset.
        /// </summary>
        private static bool _dnsLookupDone;
        /// <summary>
        /// Starts empty; together with an old enough LastCheckNoTlsaFound, this triggers the first
        /// lookup.
        /// </summary>
        private static List<TlsaRecordExtended> _tlsaRecordsWithEndDate = new List<TlsaRecordExtended>();

        public bool PerformTlsaValidation(string requestHost, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            lock (_tlsaValidationLock)
            {
                var currentDateTime = DateTime.Now;

                if (Uri.TryCreate(SystemConfigurationFacade.CurrentValue.MelvimexApi,
                        UriKind.RelativeOrAbsolute, out var customUri))
                {
                    // Hosts other than the API host are judged only by the platform's SSL policy
                    // errors.
                    if (customUri.Host != requestHost)
                    {
                        return sslPolicyErrors == SslPolicyErrors.None;
                    }
                }

                if (certificate == null)
                {
                    return false;
                }

                if (ShouldObtainTlsaRecords(currentDateTime))
                {
                    ObtainTlsaRecords();
                    _dnsLookupDone = true;
                }

                // An empty list means no records were found or no lookup has succeeded yet, so the
                // platform result decides.
                if (_tlsaRecordsWithEndDate == null || _tlsaRecordsWithEndDate.Count == 0)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                }

                // One validating record is enough, and evaluation stops at the first match.
                return _tlsaRecordsWithEndDate.Any(
                    tlsaRecord =>
                    {
                        // Each record is rebuilt twice, once for the extractor and once for the
                        // validator.
                        var extractor = new CertificateExtractor(tlsaRecord.ConstructTlsaRecord());
                        var validator = new TlsaValidation(
                            tlsaRecord.ConstructTlsaRecord(),
                            extractor);

                        return validator.ValidateCertificate(certificate, chain, sslPolicyErrors);
                    }
                );
            }
        }

        /// <summary>
        /// A lookup is needed in two cases. The first is an empty list when more than the
        /// configured interval has passed since LastCheckNoTlsaFound; that field is reset to the
        /// default DateTime after a successful lookup, so any current time exceeds it. The second
        /// is a non-empty list in which every ExpirationDate is before now. For example, with
        /// records expiring at t+60s and t+120s, no lookup runs at t+90s, but one runs at t+121s. A
        /// null list meets neither case.
        /// </summary>
        public bool ShouldObtainTlsaRecords(DateTime currentDateTime)
        {
            var noTlsaRecordsPreviouslyFound =
                _tlsaRecordsWithEndDate?.Any() == false &&
                currentDateTime - SystemConfigurationFacade.CurrentValue.LastCheckNoTlsaFound
                > Resources.IntervalCheckTlsaRecordWhenNotFound;

            var reCheckTlsaRecords = _tlsaRecordsWithEndDate?.Any() == true &&
                                     _tlsaRecordsWithEndDate.All(tlsa => tlsa.ExpirationDate < currentDateTime);

            return noTlsaRecordsPreviouslyFound || reCheckTlsaRecords;
        }

        internal static void Reset()
        {
            _dnsLookupDone = false;
            _tlsaRecordsWithEndDate = new List<TlsaRecordExtended>();
        }

        /// <summary>
        /// Clamps a TTL in seconds into the configured minimum..maximum range: a value above the
        /// maximum becomes the maximum, a value below the minimum becomes the minimum, and anything
        /// in between is returned unchanged.
        /// </summary>
        private static int DetermineTimeToLive(int timeToLiveTlsa)
        {
            if (timeToLiveTlsa > Resources.MaximumTimeToLiveTlsaRecord.TotalSeconds)
            {
                return (int) Resources.MaximumTimeToLiveTlsaRecord.TotalSeconds;
            }

            if (timeToLiveTlsa < Resources.MinimumTimeToLiveTlsaRecord.TotalSeconds)
            {
                return (int) Resources.MinimumTimeToLiveTlsaRecord.TotalSeconds;
            }

            return timeToLiveTlsa;
        }

        private static void ObtainTlsaRecords()
        {
            try
            {
                var customWebsiteFormatted = $"_443._tcp.{SystemConfigurationFacade.CurrentValue.MelvimexWebApp.Trim().Replace("https://", "").Replace("/", "")}";

                if (string.IsNullOrWhiteSpace(customWebsiteFormatted))
                {
                    return;
                }
                var collector = MelvimexCore.Get<IDaneCollector>();
                // Select is deferred, so the projection and its DateTime.Now stamp run again each
                // time the sequence is enumerated below.
                var tlsaRecordsWithEndDate = collector
                    .GetTlsaRecords(customWebsiteFormatted)
                    ?.Select(tlsaRecord => TlsaRecordExtended.CreateTlsaExtendedData(tlsaRecord, DetermineTimeToLive(tlsaRecord.TimeToLive), DateTime.Now));

                // Left at the default value when records are found, which clears the stored time
                // of the last empty lookup.
                DateTime lastCheckNoTlsaFound = default;

                if (tlsaRecordsWithEndDate == null || !tlsaRecordsWithEndDate.Any())
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"No TLSA records founds, http request is validated");
                    lastCheckNoTlsaFound = DateTime.Now;
                }

                // The configuration is written after every lookup that completes without throwing.
                SystemConfigurationManager.Instance.Change(config => config.LastCheckNoTlsaFound = lastCheckNoTlsaFound);

                _tlsaRecordsWithEndDate = tlsaRecordsWithEndDate?.Any() == true
                    ? tlsaRecordsWithEndDate.ToList()
                    : new List<TlsaRecordExtended>();
            }
            catch (Exception e)
            {
                // A failed lookup leaves the previous record list and the stored time unchanged.
                MelvimexCore.Get<ILogger>().LogError($"Obtaining TLSA records failed: {e.Message}", e);
            }
        }
    }
}
