/*
 * Reasons a share is forbidden, serialized as the camelCase strings notDecryptable and notAdopted.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EShareForbiddenReason
    {
        [EnumMember(Value = "notDecryptable")]
        NotDecryptable,
        [EnumMember(Value = "notAdopted")]
        NotAdopted,
    }
}
