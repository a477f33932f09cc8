/*
 * Setup states are written as disabled, pending or enabled. Disabled is 0 and therefore the
 * default value.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Api.Models
{
    public enum ESetupStatus
    {
        [EnumMember(Value = "disabled")]
        Disabled,
        [EnumMember(Value = "pending")]
        Pending,
        [EnumMember(Value = "enabled")]
        Enabled,
    }
}
