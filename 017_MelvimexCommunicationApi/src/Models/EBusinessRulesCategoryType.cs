/*
 * Business rule categories, serialized as lowercase strings and listed alphabetically, so
 * Attachments is 0 and Recipients 4.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EBusinessRulesCategoryType
    {
        [EnumMember(Value = "attachments")]
        Attachments = 0,
        [EnumMember(Value = "content")]
        Content = 1,
        [EnumMember(Value = "custom")]
        Custom = 2,
        [EnumMember(Value = "internal")]
        Internal = 3,
        [EnumMember(Value = "recipients")]
        Recipients = 4
    }
}
