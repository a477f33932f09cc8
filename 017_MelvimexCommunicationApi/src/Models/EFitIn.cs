/*
 * Fit modes fitIn, fullFitIn and adaptiveFitIn, serialized as camel-case strings and numbered 0 to
 * 2.
 */
using System.Runtime.Serialization;
namespace Melvimex.Communication.Api.Models
{
    public enum EFitIn
    {
        [EnumMember(Value = "fitIn")]
        FitIn = 0,
        [EnumMember(Value = "fullFitIn")]
        FullFitIn = 1,
        [EnumMember(Value = "adaptiveFitIn")]
        AdaptiveFitIn = 2
    }
}
