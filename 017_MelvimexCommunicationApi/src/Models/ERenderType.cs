/*
 * Render modes are carried as strings whose casing differs from the member names, such as listSvg
 * and textAppend. File, value 0, is the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ERenderType
    {
        [EnumMember(Value = "file")]
        File,
        [EnumMember(Value = "hidden")]
        Hidden,
        [EnumMember(Value = "listSvg")]
        ListSvg,
        [EnumMember(Value = "text")]
        Text,
        [EnumMember(Value = "textAppend")]
        TextAppend,
    }
}
