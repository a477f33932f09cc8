using System.Runtime.Serialization;

namespace Melvimex.Communication.Sign.Models
{
    /// <summary>
    /// Document states, serialized as lowercase snake_case text.
    /// </summary>
    public enum EDocumentStatus
    {
        [EnumMember(Value = "draft")]
        Draft,

        /// <summary>
        /// The wire text pairs "prepared_participants" with "preparing_targets"; it must be kept
        /// exactly.
        /// </summary>
        [EnumMember(Value = "prepared_participants")]
        PreparedParticipants,

        [EnumMember(Value = "preparing_targets")]
        PreparingTargets,

        [EnumMember(Value = "prepared")]
        Prepared,

        [EnumMember(Value = "signing")]
        Signing,

        [EnumMember(Value = "failed")]
        Failed,

        [EnumMember(Value = "sealed")]
        Sealed,

        /// <summary>
        /// Set by the add-in when a prepared document's recipients change, so it is prepared again.
        /// </summary>
        [EnumMember(Value = "should_prepare")]
        ShouldPrepare
    }
}
