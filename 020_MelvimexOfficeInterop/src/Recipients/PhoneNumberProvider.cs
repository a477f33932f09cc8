/*
 * Collects normalized phone numbers for one Redemption recipient. Numbers come first from the
 * linked contact's four phone fields and, only if none of those survive, from the address entry's
 * own mobile and business fields when its Type is "EX". Each raw value goes through the validation
 * provider, and only non-blank results are kept. Errors are logged instead of thrown, and the
 * fetched COM objects are handed to the releaser in every case.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Redemption;
using Melvimex.Validation;

namespace Melvimex.Office.Interop.Recipients
{
    internal class PhoneNumberProvider : IPhoneNumberProvider
    {
        private readonly IPhoneNumberValidationProvider _phoneNumberValidationProvider;
        private readonly ILogger<PhoneNumberProvider> _logger;
        private readonly IComObjectReleaser _releaser;

        public PhoneNumberProvider(IPhoneNumberValidationProvider phoneNumberValidationProvider
            , ILogger<PhoneNumberProvider> logger
            , IComObjectReleaser releaser)
        {
            _phoneNumberValidationProvider = phoneNumberValidationProvider;
            _logger = logger;
            _releaser = releaser;
        }

        public IEnumerable<string> GetPhoneNumbers(RDORecipient recipient, bool mobileRequired = true)
        {
            // A null recipient gives null, while a recipient without an address entry gives an
            // empty list.
            if (recipient == null)
            {
                return null;
            }

            var result = new List<string>();

            RDOAddressEntry addressEntry = null;
            RDOContactItem contact = null;
            try
            {
                addressEntry = recipient.AddressEntry;
                if (addressEntry == null)
                {
                    return result;
                }

                // The contact can be null, for example when the entry has no contact behind it;
                // then only the "EX" fallback below can add numbers.
                contact = addressEntry.GetContact();
                if (contact != null)
                {
                    // Order is primary, mobile, business, business 2, and duplicates are not
                    // removed, so the same number in primary and mobile appears twice.
                    AddPhoneNumber(result, contact.PrimaryTelephoneNumber, mobileRequired);
                    AddPhoneNumber(result, contact.MobileTelephoneNumber, mobileRequired);
                    AddPhoneNumber(result, contact.BusinessTelephoneNumber, mobileRequired);
                    AddPhoneNumber(result, contact.Business2TelephoneNumber, mobileRequired);
                }

                if (result.Count == 0 && addressEntry.Type == "EX")
                {
                    AddPhoneNumber(result, addressEntry.MobileTelephoneNumber, mobileRequired);
                    AddPhoneNumber(result, addressEntry.BusinessTelephoneNumber, mobileRequired);
                }
            }
            catch (Exception ex)
            {
                // Numbers added before the exception are still returned.
                _logger.LogError(ex);
            }
            finally
            {
                // This runs on the early return above too, so the address entry is passed on even
                // when the method exits before reading the contact.
                _releaser.TryRelease(addressEntry);
                _releaser.TryRelease(contact);
            }

            return result;
        }

        private void AddPhoneNumber(List<string> phoneNumbers, string rawPhoneNumber, bool mobileRequired)
        {
            var phoneNumber = _phoneNumberValidationProvider.GetNormalizedPhoneNumber(rawPhoneNumber, mobileRequired);

            if (!string.IsNullOrWhiteSpace(phoneNumber))
            {
                phoneNumbers.Add(phoneNumber);
            }
        }
    }
}
