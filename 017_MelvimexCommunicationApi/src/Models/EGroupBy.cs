/*
 * Grouping keys serialized as lowercase strings; AttachmentSize maps to snake-case
 * attachment_size, and the rest map to single words.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EGroupBy
    {
        [EnumMember(Value = "messages")]
        Messages = 0,
        [EnumMember(Value = "accounts")]
        Accounts = 1,
        [EnumMember(Value = "app")]
        App = 2,
        [EnumMember(Value = "attachment_size")]
        AttachmentSize = 3
    }
}
