/*
 * Gives the recipient slot, serialized as to, cc or bcc. To is value 0, so it is the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ERecipientType
    {
        [EnumMember(Value = "to")]
        To,
        [EnumMember(Value = "cc")]
        Cc,
        [EnumMember(Value = "bcc")]
        Bcc,
    }
}
