/*
 * Maps a mail icon value to an integer icon index.
 */
using Melvimex.Mail;

namespace Melvimex.Office.Interop.Mail;

internal interface IMailIconIndexResolver
{
    int GetIconIndex(MailIcon icon);
}
