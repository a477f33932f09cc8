/*
 * A single flavor, totp, whose number 0 is also the enum's default value.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EFlavor
    {
        [EnumMember(Value = "totp")]
        Totp = 0
    }
}
