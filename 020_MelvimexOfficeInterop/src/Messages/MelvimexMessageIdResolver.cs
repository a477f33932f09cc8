using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;

namespace Melvimex.Office.Interop.Messages
{
    /// <summary>
    /// Resolves a MelvimexMessageId either from an open MailItem or from an entry id; both overloads
    /// return null on null or blank input.
    /// </summary>
    internal class MelvimexMessageIdResolver : IMelvimexMessageIdResolver
    {
        private readonly IUserPropertyStore _userPropertyStore;
        public MelvimexMessageIdResolver(IUserPropertyStore userPropertyStore)
        {
            _userPropertyStore = userPropertyStore;
        }
        public MelvimexMessageId GetOrCreate(MailItem mailItem)
        {
            if (mailItem == null)
                return null;

            return _userPropertyStore.GetMelvimexMessageId(mailItem);
        }

        /// <summary>
        /// Only wraps the entry id in a new MelvimexMessageId; the user property store is not read
        /// on this path.
        /// </summary>
        public MelvimexMessageId GetOrCreate(string mailEntryId)
        {
            if (!string.IsNullOrWhiteSpace(mailEntryId))
                return new MelvimexMessageId(mailEntryId);

            return null;
        }
    }
}
