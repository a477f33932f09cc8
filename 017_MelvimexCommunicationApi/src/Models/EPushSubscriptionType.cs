/*
 * Push subscription platforms, serialized as the lowercase strings android, browser and ios.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EPushSubscriptionType
    {
        [EnumMember(Value = "android")]
        Android,
        [EnumMember(Value = "browser")]
        Browser,
        [EnumMember(Value = "ios")]
        Ios,
    }
}
