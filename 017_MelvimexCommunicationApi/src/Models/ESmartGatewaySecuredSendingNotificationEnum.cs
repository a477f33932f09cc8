/*
 * Notification scope settings as snake_case strings. Here None is declared first, with value 0, so
 * it is also the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ESmartGatewaySecuredSendingNotificationEnum
    {
        [EnumMember(Value = "none")]
        None,
        [EnumMember(Value = "everyone")]
        Everyone,
        [EnumMember(Value = "personal_account_only")]
        PersonalAccountOnly,
    }
}
