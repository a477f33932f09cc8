/*
 * Checks whether phone numbers can receive SMS by calling a remote geo validation service, and
 * loads the country names, dialling codes and IP-based default region that the checks rely on.
 * LoadPhoneValidationDataAsync has to run first: until dialling codes are loaded,
 * CheckValidPhoneNumberAsync makes no remote call and returns an invalid result. A validation
 * result is cached per instance by number and region, and a per-instance async lock lets only one
 * remote check run at a time, with the cache checked again once the lock is held. Failures are
 * logged through the base reporter and end in an invalid or partly filled result rather than an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using PhoneNumbers;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Geo.Countries.CurrentByIp;
using Melvimex.Communication.Api.Resources.Geo.Phonenumbers.Validate;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// Validates phone numbers for SMS and holds the country, dialling code and default region
    /// data. The per-instance cache holds both valid and invalid results. The static lookup data is
    /// shared by every instance and is created only by the first constructor.
    /// </summary>
    public class MelvimexPhoneValidation : MelvimexBase, IMelvimexPhoneValidation
    {
        /// <summary>
        /// Held while a remote validation runs, and waited for at most two seconds per call.
        /// </summary>
        private readonly SimpleAsyncLock _validationLock;
        private readonly ICollection<PhoneValidationResult> _validPhoneNumberCache;
        private static IDictionary<String, String> _countries;
        private static IDictionary<String, Int64> _countryCodes;
        /// <summary>
        /// Static and taken with a zero timeout, so a second concurrent loader returns false at
        /// once instead of waiting.
        /// </summary>
        private static readonly SimpleAsyncLock _fetchDataLock = new SimpleAsyncLock();
        /// <summary>
        /// Built once from _countries and _countryCodes and sorted by country name, keeping only
        /// countries that have a non-zero dialling code.
        /// </summary>
        private static IEnumerable<CountryIsoCodeName> _countryIsoCodeNameMap;
        public IEnumerable<CountryIsoCodeName> CountryIsoCodeNameMap => _countryIsoCodeNameMap;
        /// <summary>
        /// Filled from the IP lookup and used whenever a caller passes a blank region.
        /// </summary>
        private static String _usersDefaultRegion;
        public String UsersDefaultRegion => _usersDefaultRegion;
        private readonly IAccount _account;


        public MelvimexPhoneValidation(IAccount account)
        {
            _validPhoneNumberCache = new List<PhoneValidationResult>();
            // The static country and dialling code data is created by the first instance and
            // kept by later instances.
            _countries = _countries ?? new Dictionary<String, String>();
            _countryCodes = _countryCodes ?? new Dictionary<String, Int64>();
            _validationLock = new SimpleAsyncLock();
            _countryIsoCodeNameMap = _countryIsoCodeNameMap ?? new List<CountryIsoCodeName>();
            _usersDefaultRegion = _usersDefaultRegion ?? string.Empty;
            _account = account;
        }

        /// <summary>
        /// The result starts as invalid and keeps the given number, so every early return and every
        /// caught failure gives back an invalid result for that number.
        /// </summary>
        public async Task<PhoneValidationResult> CheckValidPhoneNumberAsync(string phoneNumber, string usersRegion)
        {
            // If the default region has not been loaded yet, this falls back to an empty string.
            if (string.IsNullOrWhiteSpace(usersRegion))
                usersRegion = UsersDefaultRegion;

            var phoneNumberValidationResult = new PhoneValidationResult
            {
                IsValid = false,
                PhoneNumber = phoneNumber
            };

            try
            {
                if (string.IsNullOrWhiteSpace(phoneNumber))
                    return phoneNumberValidationResult;

                // Checking without the async lock lets cached numbers return without waiting
                // behind a remote call.
                lock (_validPhoneNumberCache)
                {
                    if (_validPhoneNumberCache.Any(x => x.PhoneNumber == phoneNumber && x.Region == usersRegion))
                    {
                        phoneNumberValidationResult =
                            _validPhoneNumberCache.FirstOrDefault(x =>
                                x.PhoneNumber == phoneNumber && x.Region == usersRegion);
                        return phoneNumberValidationResult;
                    }
                }

                // On a timeout the result is returned as invalid and is not cached, so a later
                // call tries again.
                using (var locker = await _validationLock.LockAsync(TimeSpan.FromSeconds(2)))
                {
                    if (!locker.HasLock)
                        return phoneNumberValidationResult;

                    lock (_validPhoneNumberCache)
                    {
                        // Another caller may have cached this number while this one waited for the
                        // lock.
                        if (_validPhoneNumberCache.Any(x => x.PhoneNumber == phoneNumber && x.Region == usersRegion))
                        {
                            phoneNumberValidationResult =
                                _validPhoneNumberCache.FirstOrDefault(x =>
                                    x.PhoneNumber == phoneNumber && x.Region == usersRegion);
                            return phoneNumberValidationResult;
                        }
                    }

                    // With no dialling codes loaded, the result stays invalid and uncached.
                    if (_countryCodes.Count > 0)
                    {
                        var response = await MelvimexCore.Get<IApiService>().Request((apiClient) => apiClient.Geo.Phonenumbers.Validate.Put(new PutRequestParameter
                        {
                            PhoneNumber = phoneNumber,
                            DefaultRegion = usersRegion
                        }), _account);

                        if (response != null)
                        {
                            if (response.HasOKContent())
                            {
                                // Both conditions must hold: a number the service reports as
                                // SMS-capable is still invalid if its region is not a key in
                                // _countryCodes.
                                phoneNumberValidationResult.IsValid = response.ContentOK.CanReceiveSms &&
                                                                      _countryCodes.Any(x =>
                                                                          x.Key == response.ContentOK.Region);
                                phoneNumberValidationResult.Region = response.ContentOK.Region;
                                phoneNumberValidationResult.FormattedPhoneNumber =
                                    response.ContentOK.FormattedNumber;
                            }
                            else if (response.StatusCode == HttpStatusCode.Conflict)
                            {
                                // A Conflict response gets the caller's region, so it is cached
                                // under the same key later lookups use.
                                phoneNumberValidationResult.IsValid = false;
                                phoneNumberValidationResult.Region = usersRegion;
                            }

                            // Any other non-OK status still reaches this point with Region unset.
                            // The duplicate check uses the region returned by the service, while
                            // lookups use the caller's region, so a later call hits the cache only
                            // when the two match.
                            lock (_validPhoneNumberCache)
                            {
                                if (!(_validPhoneNumberCache.Any(x =>
                                        x.PhoneNumber == phoneNumber && x.Region == phoneNumberValidationResult.Region)))
                                    _validPhoneNumberCache.Add(phoneNumberValidationResult);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The result is returned as it stands when the exception is thrown, which may be
                // before or after it was filled in.
                _melvimexLogReporter.LogException(e, ELogLevel.Error, _account);
            }
            return phoneNumberValidationResult;
        }

        /// <summary>
        /// Returns an empty string when no example exists for the region or its national number is
        /// zero.
        /// </summary>
        public string GetExamplePhoneNumberForRegion(string region)
        {
            string exampleNumberString = string.Empty;
            var exampleNumber = GeneralUtils.GetExamplePhoneNumberForRegion(region);
            if (exampleNumber != null && exampleNumber.NationalNumber > 0)
            {
                exampleNumberString = GeneralUtils.GetFormattedPhoneNumberForRegion(exampleNumber, region);
            }
            return exampleNumberString;
        }

        /// <summary>
        /// Returns false when another load is running or building the map fails; it returns true
        /// even if a fetch failed, since the fetch methods log errors and leave their data empty.
        /// </summary>
        public async Task<bool> LoadPhoneValidationDataAsync()
        {
            using (var locker = await _fetchDataLock.LockAsync(TimeSpan.FromSeconds(0)))
            {
                if (!locker.HasLock)
                    return false;

                // Each step runs only while its data is still empty, so repeated calls retry only
                // what is missing.
                if (_countries.Count == 0)
                    await GetCountries();

                if (_countryCodes.Count == 0)
                    await GetCountryCodes();

                if (string.IsNullOrWhiteSpace(UsersDefaultRegion))
                    await GetUsersDefaultRegionByIp();

                try
                {
                    // A country with no entry in _countryCodes gets the default pair, whose value
                    // is 0, and is dropped by the filter. If the map ends up empty, the next load
                    // builds it again.
                    if (!CountryIsoCodeNameMap.Any())
                    {
                        _countryIsoCodeNameMap = _countries
                            .Select(x => new CountryIsoCodeName
                            {
                                IsoCode = x.Key,
                                CountryName = x.Value,
                                CountryCode = _countryCodes.FirstOrDefault(y => y.Key == x.Key).Value
                            })
                            .Where(x => x.CountryCode != 0)
                            .OrderBy(x => x.CountryName)
                            .ToList();
                    }
                }
                catch (Exception exception)
                {
                    _melvimexLogReporter.LogException(exception, ELogLevel.Error, _account);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// On failure or a non-OK response, _countries stays empty.
        /// </summary>
        private async Task GetCountries()
        {
            if (_countries.Count == 0)
            {
                try
                {
                    var response = await MelvimexCore.Get<IApiService>().Request((apiClient) => apiClient.Geo.Countries.Get(), _account);

                    if (response.HasOKContent())
                    {
                        // Replaces the shared static reference, so every instance sees the fetched
                        // data.
                        _countries = response.ContentOK.AdditionalProperties;
                    }
                }
                catch (Exception exception)
                {
                    _melvimexLogReporter.LogException(exception, ELogLevel.Error, _account);
                }
            }
        }

        private async Task GetCountryCodes()
        {
            if (_countryCodes.Count == 0)
            {
                try
                {
                    var response = await MelvimexCore.Get<IApiService>().Request((apiClient) => apiClient.Geo.Phonenumbers.Get(), _account);

                    if (response.HasOKContent())
                    {
                        // These codes decide both whether validation runs at all and which regions
                        // count as valid.
                        _countryCodes = response.ContentOK.AdditionalProperties;
                    }
                }
                catch (Exception exception)
                {
                    _melvimexLogReporter.LogException(exception, ELogLevel.Error, _account);
                }
            }
        }

        /// <summary>
        /// Returns the region even when it is already set, without making a request.
        /// </summary>
        private async Task<string> GetUsersDefaultRegionByIp()
        {
            if (string.IsNullOrWhiteSpace(UsersDefaultRegion))
            {
                try
                {
                    var response = await MelvimexCore.Get<IApiService>().Request((apiClient) => apiClient.Geo.Countries.CurrentByIp.Get(), _account);

                    if (response.HasOKContent())
                    {
                        // Stored statically, so this one lookup serves as the fallback region for
                        // all instances.
                        _usersDefaultRegion = response.ContentOK.Region;
                    }
                }
                catch (Exception exception)
                {
                    _melvimexLogReporter.LogException(exception, ELogLevel.Error, _account);
                }
            }
            return UsersDefaultRegion;
        }
    }
}
