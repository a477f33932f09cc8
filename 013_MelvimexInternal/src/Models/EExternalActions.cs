/*
 * Action kinds, each carrying a Description key; reading DescriptionAttribute gives that key, such
 * as recipients:toomany for TooManyRecipients, rather than the member name.
 */
using System.ComponentModel;

namespace Melvimex.Internal.Models
{
    internal enum EExternalActions
    {
        [Description("recipients:melvimexAccessRightPossible")]
        AccessRightPossible,

        [Description("recipients:toomany")]
        TooManyRecipients,

        [Description("attachments:forgotten")]
        AttachmentsForgotten,

        [Description("notready")]
        NotReady,

        [Description("recipients:trustedDomains")]
        TrustedDomains
    }
}
