/*
 * Lists the kinds of document field; for any serializer that honors EnumMember, each lowercase
 * Value string replaces the member name on the wire.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Sign.Models
{
    public enum EDocumentFieldType
    {
        [EnumMember(Value = "signature")]
        Signature,

        [EnumMember(Value = "text")]
        Text,

        [EnumMember(Value = "initials")]
        Initials,

        [EnumMember(Value = "date")]
        Date,
    }
}
