/*
 * Corner choices, serialized as the camelCase strings topLeft and bottomRight. TopLeft is 0 and
 * the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ETrimPixelColor
    {
        [EnumMember(Value = "topLeft")]
        TopLeft,
        [EnumMember(Value = "bottomRight")]
        BottomRight,
    }
}
