/*
 * Conversation event kinds serialized as lowercase strings, in alphabetical order from Accessible
 * 0 to Removed 3.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EConversationEventType
    {
        [EnumMember(Value = "accessible")]
        Accessible = 0,
        [EnumMember(Value = "added")]
        Added = 1,
        [EnumMember(Value = "inaccessible")]
        Inaccessible = 2,
        [EnumMember(Value = "removed")]
        Removed = 3
    }
}
