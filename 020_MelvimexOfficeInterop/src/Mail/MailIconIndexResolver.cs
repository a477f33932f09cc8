using System;
using Melvimex.Mail;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Maps a mail icon to the MAPI icon index (PR_ICON_INDEX) Outlook shows in the mail list.
    /// </summary>
    internal class MailIconIndexResolver : IMailIconIndexResolver
    {
        // Icon indexes of the MAPI message icons.
        private const int EncryptedMail = 0x00000110;
        private const int RepliedMail = 0x00000105;
        private const int ForwardedMail = 0x00000106;

        public int GetIconIndex(MailIcon icon)
        {
            switch (icon)
            {
                case MailIcon.Lock:
                    return EncryptedMail;
                case MailIcon.SecureReply:
                    return RepliedMail;
                case MailIcon.SecureForward:
                    return ForwardedMail;
                default:
                    throw new ArgumentOutOfRangeException(nameof(icon), icon, null);
            }
        }
    }
}
