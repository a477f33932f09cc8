using System.Globalization;
using Microsoft.Extensions.DependencyInjection;
using Melvimex.Validation;
using PhoneNumbers;

namespace Melvimex.Extensions.Validation.Libphonenumber
{
    /// <summary>
    /// Normalizes phone numbers with libphonenumber: a number without a leading '+' is read in the
    /// user's region (the current region); a valid number comes back in E.164 form ("+31612345678"),
    /// anything else as null. With mobileRequired, only mobile numbers (or numbers that may be
    /// mobile) pass.
    /// </summary>
    internal class PhoneNumberValidationProvider : IPhoneNumberValidationProvider
    {
        private readonly PhoneNumberUtil _phoneNumberUtil = PhoneNumberUtil.GetInstance();

        public string GetNormalizedPhoneNumber(string rawPhoneNumber, bool mobileRequired = true)
        {
            if (string.IsNullOrWhiteSpace(rawPhoneNumber))
            {
                return null;
            }

            try
            {
                var phoneNumber = _phoneNumberUtil.Parse(rawPhoneNumber, RegionInfo.CurrentRegion.TwoLetterISORegionName);
                if (!_phoneNumberUtil.IsValidNumber(phoneNumber))
                {
                    return null;
                }

                if (mobileRequired)
                {
                    var type = _phoneNumberUtil.GetNumberType(phoneNumber);
                    if (type != PhoneNumberType.MOBILE && type != PhoneNumberType.FIXED_LINE_OR_MOBILE)
                    {
                        return null;
                    }
                }

                return _phoneNumberUtil.Format(phoneNumber, PhoneNumberFormat.E164);
            }
            catch (NumberParseException)
            {
                return null;
            }
        }
    }

    public static class ServiceCollectionPhoneValidationExtensions
    {
        public static IServiceCollection AddPhoneValidationServices(this IServiceCollection services)
        {
            return services.AddSingleton<IPhoneNumberValidationProvider, PhoneNumberValidationProvider>();
        }
    }
}
