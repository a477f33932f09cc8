/*
 * Violation categories, serialized as the all-lowercase strings humanerror and securitycompliance.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EViolationCategory
    {
        [EnumMember(Value = "humanerror")]
        Humanerror,
        [EnumMember(Value = "securitycompliance")]
        Securitycompliance,
    }
}
