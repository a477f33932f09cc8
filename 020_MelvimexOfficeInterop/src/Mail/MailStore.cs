/*
 * Looks up an Outlook mail item by its entry id through the application's MAPI namespace.
 */
namespace Melvimex.Office.Interop.Mail
{
    using Microsoft.Office.Interop.Outlook;
    using Melvimex.Office.Interop.Messages;
    using MailItem = Microsoft.Office.Interop.Outlook.MailItem;

    internal class MailStore : IMailStore
    {
        private readonly IOutlookApplication _outlook;

        public MailStore(IOutlookApplication outlook)
        {
            _outlook = outlook;
        }

        public MailItem Get(string mailEntryId)
        {
            try
            {
                // Any lookup failure and any item that is not a MailItem both become null, so
                // callers must treat null as not found.
                return _outlook.GetNameSpace().GetItemFromID(mailEntryId) as MailItem;
            }
            catch 
            {
                return null;
            }
        }
    }
}
