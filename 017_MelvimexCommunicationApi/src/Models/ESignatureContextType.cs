/*
 * Signature context choices as camelCase strings. None is declared last, with value 2, so the
 * default is AllMessages, not None.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ESignatureContextType
    {
        [EnumMember(Value = "allMessages")]
        AllMessages,
        [EnumMember(Value = "firstMessage")]
        FirstMessage,
        [EnumMember(Value = "none")]
        None,
    }
}
