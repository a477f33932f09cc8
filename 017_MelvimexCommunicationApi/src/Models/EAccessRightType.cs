/*
 * Kinds of access right, each mapped by EnumMember to a camel-case wire string, with explicit
 * numbers 0 to 5 so the integer form stays fixed.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EAccessRightType
    {
        [EnumMember(Value = "email")]
        Email = 0,
        [EnumMember(Value = "sms")]
        Sms = 1,
        [EnumMember(Value = "password")]
        Password = 2,
        [EnumMember(Value = "melvimex")]
        Melvimex = 3,
        [EnumMember(Value = "generatedCode")]
        GeneratedCode = 4,
        [EnumMember(Value = "setupAccessRight")]
        SetupAccessRight = 5
    }
}
