/*
 * Two claim types, real and pseudo, serialized as lowercase strings.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EDomainClaimType
    {
        [EnumMember(Value = "real")]
        Real = 0,
        [EnumMember(Value = "pseudo")]
        Pseudo = 1
    }
}
