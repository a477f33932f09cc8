/*
 * Kinds of access right. Each EnumMember value is the serialized string, for example Sms becomes
 * "sms" under serializers that honor EnumMember, such as DataContractSerializer.
 */
using System.Runtime.Serialization;

namespace Melvimex.Messages
{
    public enum AccessRightType
    {
        [EnumMember(Value = "email")]
        Email,

        [EnumMember(Value = "sms")]
        Sms,

        [EnumMember(Value = "password")]
        Password,

        [EnumMember(Value = "melvimex")]
        Melvimex,

        [EnumMember(Value = "generatedCode")]
        GeneratedCode,
    }
}
