/*
 * Lists a recipient's signing states as uppercase underscore strings. A member name need not match
 * its string, so always search by the string.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Sign.Models
{
    public enum EDocumentRecipientSigningStatus
    {
        [EnumMember(Value = "TO_SIGN")]
        ToSign,

        [EnumMember(Value = "DECLINED")]
        Declined,

        [EnumMember(Value = "WAITING")]
        Waiting,

        [EnumMember(Value = "SIGNED")]
        Signed,

        /// <summary>
        /// Serialized as CAN_NO_LONGER_SIGN, not as a form of CannotSign.
        /// </summary>
        [EnumMember(Value = "CAN_NO_LONGER_SIGN")]
        CannotSign,

        [EnumMember(Value = "CANNOT_RECEIVE_COPY")]
        CannotReceiveCopy,

        /// <summary>
        /// Serialized as SIGNING_NEXT, which differs from the member name.
        /// </summary>
        [EnumMember(Value = "SIGNING_NEXT")]
        SignesNext,

        [EnumMember(Value = "RECEIVES_COPY")]
        ReceivesCopy,

        [EnumMember(Value = "RECEIVED_COPY")]
        ReceivedCopy
    }
}
