/*
 * Alignments center, left and right, serialized lowercase, with Center as 0 and therefore the
 * default.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EHAlign
    {
        [EnumMember(Value = "center")]
        Center = 0,
        [EnumMember(Value = "left")]
        Left = 1,
        [EnumMember(Value = "right")]
        Right = 2
    }
}
