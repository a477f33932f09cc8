/*
 * Two error kinds, invalidDomainName and invalidEmail, serialized as camel-case strings.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EInvalidDomainError
    {
        [EnumMember(Value = "invalidDomainName")]
        InvalidDomainName = 0,
        [EnumMember(Value = "invalidEmail")]
        InvalidEmail = 1
    }
}
