/*
 * Outcome of a phone number check: the given number, its formatted form, its region and a validity
 * flag.
 */
using PhoneNumbers;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Models
{
    public class PhoneValidationResult
    {
        public string FormattedPhoneNumber { get; set; }
        public bool IsValid { get; set; }
        public string PhoneNumber { get; set; }
        public string Region { get; set; }
    }
}
