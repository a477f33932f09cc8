/*
 * Contract that turns a raw phone number into a normalized string, requiring mobile by default.
 */
namespace Melvimex.Validation;

public interface IPhoneNumberValidationProvider
{
    string GetNormalizedPhoneNumber(string rawPhoneNumber, bool mobileRequired = true);
}
