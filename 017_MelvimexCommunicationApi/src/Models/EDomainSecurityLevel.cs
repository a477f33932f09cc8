/*
 * Two levels, dane and none, serialized as those lowercase strings.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EDomainSecurityLevel
    {
        [EnumMember(Value = "dane")]
        Dane = 0,
        [EnumMember(Value = "none")]
        None = 1
    }
}
