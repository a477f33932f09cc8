using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    /// <summary>
    /// Defines EDataSetTS
    /// </summary>
    public enum EDataSetTS
    {
        /// <summary>
        /// Enum ActiveUsers for value: active_users
        /// </summary>
        [EnumMember(Value = "active_users")]
        ActiveUsers = 0,

        /// <summary>
        /// Enum MessagesSent for value: messages_sent
        /// </summary>
        [EnumMember(Value = "messages_sent")]
        MessagesSent = 1,

        /// <summary>
        /// Enum RecipientTypes for value: recipient_types
        /// </summary>
        [EnumMember(Value = "recipient_types")]
        RecipientTypes = 2,

        /// <summary>
        /// Enum RevokedMessages for value: revoked_messages
        /// </summary>
        [EnumMember(Value = "revoked_messages")]
        RevokedMessages = 3
    }
}
