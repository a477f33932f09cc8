/*
 * Draft kinds plain, reply and forward, serialized lowercase and numbered 0 to 2.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EDraftType
    {
        [EnumMember(Value = "plain")]
        Plain = 0,
        [EnumMember(Value = "reply")]
        Reply = 1,
        [EnumMember(Value = "forward")]
        Forward = 2
    }
}
