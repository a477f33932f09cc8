using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Security;
using Melvimex.Validation.Dane;
using ILogger = Melvimex.Common.Interfaces.ILogger;

namespace Melvimex.Internal.HttpsRequestValidation
{
    /// <summary>
    ///     This class is responsible for validating the server certificate against the TLSA records (DANE) that are
    ///     published in DNS for the web app domain.
    /// </summary>
    public class TlsaCertificateValidator : ITlsaCertificateValidator
    {
        /// <summary>
        /// This list is shared by all instances and is replaced only by a lookup or by Reset.
        /// </summary>
        private static List<TlsaRecordExtended> _tlsaRecordsWithEndDate = new List<TlsaRecordExtended>();

        private static readonly object _tlsaValidationLock = new object();

        private static bool _dnsLookupDone;

        /// <summary>
        ///     Performs the TLSA validation
        /// </summary>
        /// <param name="requestHost">The host of the request</param>
        /// <param name="certificate">The server certificate</param>
        /// <param name="chain">The server certificate chain</param>
        /// <param name="sslPolicyErrors">Any errors Microsoft's validation may have found</param>
        /// <returns>True if the TLSA records have successfully passed the validation</returns>
        public bool PerformTlsaValidation(string? requestHost, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Validations are serialized so the cache and lookup flag stay consistent. A DNS
            // lookup runs inside the lock and blocks other validations until it finishes.
            lock (_tlsaValidationLock)
            {
                // Save the current time
                var currentDateTime = DateTime.Now;

                // Requests to other hosts than the API only get Microsoft's validation.
                bool parsedSuccess = Uri.TryCreate(SystemConfigurationFacade.CurrentValue.MelvimexApi, UriKind.RelativeOrAbsolute, out var uri);
                if (parsedSuccess && uri.Host != requestHost)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                }

                // Without a certificate there is nothing to validate.
                if (certificate == null)
                {
                    return false;
                }

                // The flag is set even when the lookup throws or finds nothing; Reset clears it.
                if (ShouldObtainTlsaRecords(currentDateTime))
                {
                    ObtainTlsaRecords();
                    _dnsLookupDone = true;
                }

                // If no TLSA records can be obtained, there is no point in doing the validation.
                // In this case only Microsoft's validation is applied.
                if (_tlsaRecordsWithEndDate == null || _tlsaRecordsWithEndDate.Count == 0)
                {
                    return sslPolicyErrors == SslPolicyErrors.None;
                }

                // One matching record is enough for the certificate to pass.
                return _tlsaRecordsWithEndDate.Any(tlsaRecord =>
                {
                    var tlsaValidation = new TlsaValidation(tlsaRecord.ConstructTlsaRecord(), new CertificateExtractor(tlsaRecord.ConstructTlsaRecord()));
                    return tlsaValidation.ValidateCertificate(certificate, chain, sslPolicyErrors);
                });
            }
        }

        /// <summary>
        ///     Determines whether the TLSA records should be obtained from DNS
        /// </summary>
        /// <param name="currentDateTime">The current time on which the check is done</param>
        /// <returns>True if the TLSA records should be obtained. False otherwise</returns>
        public bool ShouldObtainTlsaRecords(DateTime currentDateTime)
        {
            // If there are no TLSA records loaded and the last check without records is longer ago than the retry interval, we try the lookup again
            var dnsLookupDoneAndRetryTimeoutReached = _tlsaRecordsWithEndDate?.Any() == false && currentDateTime - SystemConfigurationFacade.CurrentValue.LastCheckNoTlsaFound > Common.Resources.IntervalCheckTlsaRecordWhenNotFound;

            // If there are TLSA records and they are all expired, we try to obtain them again
            var dnsLookupDoneAndAllExpired = _tlsaRecordsWithEndDate?.Any() == true && _tlsaRecordsWithEndDate.All(tlsa => tlsa.ExpirationDate < currentDateTime);

            // A lookup runs again once the retry interval has passed or all records have expired.
            // A loaded list that is not fully expired never triggers a lookup.
            return dnsLookupDoneAndRetryTimeoutReached || dnsLookupDoneAndAllExpired;
        }

        /// <summary>
        ///     Clears the obtained TLSA records and the lookup state
        /// </summary>
        internal static void Reset()
        {
            // Reset clears both the lookup flag and the list so the next validation can look up
            // records again.
            _dnsLookupDone = false;
            _tlsaRecordsWithEndDate = new List<TlsaRecordExtended>();
        }

        /// <summary>
        /// The record TTL in seconds is clamped between the configured minimum and maximum, with
        /// fractional seconds truncated.
        /// </summary>
        private static int DetermineTimeToLive(int timeToLiveTlsa)
        {
            if (timeToLiveTlsa > Common.Resources.MaximumTimeToLiveTlsaRecord.TotalSeconds)
                return (int)Common.Resources.MaximumTimeToLiveTlsaRecord.TotalSeconds;

            if (timeToLiveTlsa < Common.Resources.MinimumTimeToLiveTlsaRecord.TotalSeconds)
                return (int)Common.Resources.MinimumTimeToLiveTlsaRecord.TotalSeconds;

            return timeToLiveTlsa;
        }

        private static void ObtainTlsaRecords()
        {
            try
            {
                var domain = "_443._tcp." + SystemConfigurationFacade.CurrentValue.MelvimexWebApp.Trim().Replace("https://", "").Replace("/", "");

                if (string.IsNullOrWhiteSpace(domain))
                {
                    return;
                }

                var tlsaRecordCollection = MelvimexCore.Get<IDaneCollector>().GetTlsaRecords(domain);

                // Select is lazy, so Any and ToList each enumerate it again and recompute the end
                // dates from DateTime.Now. The stored records take their times from the ToList
                // pass.
                var tlsaRecordsWithEndDate = tlsaRecordCollection?.Select(tlsaRecord => TlsaRecordExtended.CreateTlsaExtendedData(tlsaRecord, DetermineTimeToLive(tlsaRecord.TimeToLive), DateTime.Now));

                // The default value is stored when records were found. After a restart,
                // ShouldObtainTlsaRecords then sees the retry interval as already passed.
                var lastCheckNoTlsaFound = default(DateTime);
                if (tlsaRecordsWithEndDate == null || !tlsaRecordsWithEndDate.Any())
                {
                    MelvimexCore.Get<ILogger>().LogMessage("No TLSA records founds, http request is validated", ELogLevel.Info);
                    lastCheckNoTlsaFound = DateTime.Now;
                }

                SystemConfigurationManager.Instance.Change(config => config.LastCheckNoTlsaFound = lastCheckNoTlsaFound);

                // An empty list is stored instead of null, so the callers' Count and Any checks
                // apply.
                _tlsaRecordsWithEndDate = tlsaRecordsWithEndDate?.Any() == true ? tlsaRecordsWithEndDate.ToList() : new List<TlsaRecordExtended>();
            }
            catch (Exception ex)
            {
                // On failure the list and LastCheckNoTlsaFound are left unchanged.
                MelvimexCore.Get<ILogger>().LogError("Obtaining TLSA records failed: " + ex.Message, ex);
            }
        }
    }
}
