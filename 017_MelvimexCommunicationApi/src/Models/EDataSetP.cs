using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Defines EDataSetP
    /// </summary>
    public enum EDataSetP
    {
        /// <summary>
        /// Enum MessagesRead for value: messages_read
        /// </summary>
        [EnumMember(Value = "messages_read")]
        MessagesRead = 0,

        /// <summary>
        /// Enum UsedAccessRights for value: used_access_rights
        /// </summary>
        [EnumMember(Value = "used_access_rights")]
        UsedAccessRights = 1,

        /// <summary>
        /// Enum Replies for value: replies
        /// </summary>
        [EnumMember(Value = "replies")]
        Replies = 2
    }
}
