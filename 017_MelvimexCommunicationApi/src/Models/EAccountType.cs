/*
 * Account kinds business, personal and guest, serialized as lowercase strings and numbered 0 to 2.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EAccountType
    {
        [EnumMember(Value = "business")]
        Business = 0,
        [EnumMember(Value = "personal")]
        Personal = 1,
        [EnumMember(Value = "guest")]
        Guest = 2
    }
}
