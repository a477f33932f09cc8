/*
 * Base for message factories that share the user property store. EnsureMelvimexMessageId fills in
 * an empty id from the mail's EntryID. If the id is new, it writes the id onto the mail before
 * marking it persisted.
 */
using Melvimex.Messages;
using Melvimex.Office.Interop.Mail;

using Microsoft.Office.Interop.Outlook;

namespace Melvimex.Office.Interop.Messages
{
    internal abstract class MelvimexMessageFactoryBase
    {
        protected readonly IUserPropertyStore UserPropertyStore;

        public MelvimexMessageFactoryBase(IUserPropertyStore userPropertyStore)
        {
            UserPropertyStore = userPropertyStore;
        }

        protected MelvimexMessageId EnsureMelvimexMessageId(MelvimexMessageId melvimexMessageId, MailItem mailItem, bool persistToMail = false)
        {
            // Example: with an empty id and EntryID "X", the result is an id built from "X".
            if (melvimexMessageId.IsEmpty())
                melvimexMessageId = new MelvimexMessageId(mailItem.EntryID);

            if (melvimexMessageId.IsNew)
            {
                // We check IsNew because nothing implies that these properties are not set. 
                // This is an additional safety check if the logic of 'MelvimexMessageIdExtensions.IsEmpty' fails.
                if (melvimexMessageId.InheritedPropertiesFromParent)
                    UserPropertyStore.RemoveMelvimexProperties(mailItem);

                UserPropertyStore.SetMelvimexMessageId(mailItem, melvimexMessageId, persistToMail);

                // The id is marked persisted only after the store call returns; if that call
                // throws, the mark is not set.
                melvimexMessageId.SetPersisted();
            }

            return melvimexMessageId;
        }
    }
}
