/*
 * Data type names serialized as lowercase strings, alphabetical from Array 0 to Void 5; the only
 * numeric kind listed is Integer.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EDataType
    {
        [EnumMember(Value = "array")]
        Array = 0,
        [EnumMember(Value = "boolean")]
        Boolean = 1,
        [EnumMember(Value = "file")]
        File = 2,
        [EnumMember(Value = "integer")]
        Integer = 3,
        [EnumMember(Value = "string")]
        String = 4,
        [EnumMember(Value = "void")]
        Void = 5
    }
}
