/*
 * Violation levels, declared as error, warning, suggestion, audit, so Error is 0 and Audit is 3.
 * Numeric comparison follows this declared order.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EViolationLevel
    {
        [EnumMember(Value = "error")]
        Error,
        [EnumMember(Value = "warning")]
        Warning,
        [EnumMember(Value = "suggestion")]
        Suggestion,
        [EnumMember(Value = "audit")]
        Audit,
    }
}
