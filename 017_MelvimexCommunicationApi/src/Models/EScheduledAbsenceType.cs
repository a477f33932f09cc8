/*
 * Kinds of scheduled absence, serialized as absence or holiday.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum EScheduledAbsenceType
    {
        [EnumMember(Value = "absence")]
        Absence,
        [EnumMember(Value = "holiday")]
        Holiday,
    }
}
