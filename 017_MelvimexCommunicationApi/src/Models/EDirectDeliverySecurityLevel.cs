/*
 * Two levels, dane and tls, serialized as those lowercase strings.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EDirectDeliverySecurityLevel
    {
        [EnumMember(Value = "dane")]
        Dane = 0,
        [EnumMember(Value = "tls")]
        Tls = 1
    }
}
