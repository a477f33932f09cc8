/*
 * Recipient roles are carried as the uppercase strings REVIEWER and SIGNER, and Reviewer is 0, the
 * default.
 */
using System.Runtime.Serialization;

namespace Melvimex.Communication.Sign.Models
{
    public enum EDocumentRecipientRole
    {
        [EnumMember(Value = "REVIEWER")]
        Reviewer,

        [EnumMember(Value = "SIGNER")]
        Signer
    }
}
