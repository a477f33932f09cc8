/*
 * CustomerEffortScore, written as customer_effort_score, is the sole named member; it is value 0
 * and so the default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ESurveyEnum
    {
        [EnumMember(Value = "customer_effort_score")]
        CustomerEffortScore
    }
}
