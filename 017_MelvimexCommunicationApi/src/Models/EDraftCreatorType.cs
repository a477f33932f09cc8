/*
 * Draft creator kinds plugin, owa and webapp, serialized as lowercase strings and numbered 0 to 2.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EDraftCreatorType
    {
        [EnumMember(Value = "plugin")]
        Plugin = 0,
        [EnumMember(Value = "owa")]
        Owa = 1,
        [EnumMember(Value = "webapp")]
        Webapp = 2
    }
}
