/*
 * Two contexts, First and All, whose wire strings keep the capital letter.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EContext
    {
        [EnumMember(Value = "First")]
        First = 0,
        [EnumMember(Value = "All")]
        All = 1
    }
}
