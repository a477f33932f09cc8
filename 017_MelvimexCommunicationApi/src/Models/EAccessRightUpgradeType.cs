/*
 * Two upgrade types, email and sms, serialized as those lowercase strings.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EAccessRightUpgradeType
    {
        [EnumMember(Value = "email")]
        Email = 0,
        [EnumMember(Value = "sms")]
        Sms = 1
    }
}
