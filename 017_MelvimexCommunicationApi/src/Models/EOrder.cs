/*
 * Gives the sort direction, sent as asc or desc. Asc is 0, the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EOrder
    {
        [EnumMember(Value = "asc")]
        Asc,
        [EnumMember(Value = "desc")]
        Desc
    }
}
