/*
 * Most methods take the mail's Melvimex message id alongside the item. Every method that has a
 * doSave flag defaults it to false, so changes are not saved unless the caller asks for it.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using Melvimex.Messages;

namespace Melvimex.Office.Interop.Mail
{
    /// <summary>
    /// Reads and writes the custom (user) properties of a mail, with a value cache per message id.
    /// </summary>
    public interface IUserPropertyStore
    {
        string Get(string propertyName, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool checkInHeaderToo = false);

        string Get(string propertyName, MailItem mailItem, bool checkInHeaderToo = false);

        bool Set(string propertyName, string propertyValue, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false, bool appendValueIfPropertyAlreadyExists = false, bool storeInHeaderToo = false);

        /// <summary>
        /// In this batch form every value is a string; the next overload carries a value and an
        /// Outlook property type for each entry.
        /// </summary>
        bool Set(List<(string PropertyName, string PropertyValue)> propertiesToAdd, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false, bool appendValueIfPropertyAlreadyExists = false, bool storeInHeaderToo = false);

        bool Set(List<(string PropertyName, object PropertyValue, OlUserPropertyType OlUserPropertyType)> propertiesToAdd, MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false, bool appendValueIfPropertyAlreadyExists = false, bool storeInHeaderToo = false);

        /// <summary>
        /// This is the only overload that works on a Redemption mail instead of an Outlook
        /// MailItem, and it has no append or header options.
        /// </summary>
        bool Set(List<(string PropertyName, object PropertyValue, global::Redemption.rdoUserPropertyType PropertyType)> propertiesToAdd, global::Redemption.IRDOMail rdoMailItem, MelvimexMessageId melvimexMessageId, bool doSave = false);

        /// <summary>
        /// The message id may be null here, and by default only properties whose name matches
        /// exactly are removed.
        /// </summary>
        void Remove(IEnumerable<string> propertiesToRemove, MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false, bool propertyNameMustBeExactMatch = true);

        void RemoveMelvimexProperties(MailItem mailItem, MelvimexMessageId melvimexMessageId = null, bool doSave = false);

        /// <summary>
        /// The result is nullable, so callers must handle the case where no index is returned.
        /// </summary>
        long? GetMelvimexMessageIndex(MailItem mailItem, MelvimexMessageId? melvimexMessageId = null);

        MelvimexMessageId GetMelvimexMessageId(MailItem mailItem);

        bool SetMelvimexMessageId(MailItem mailItem, MelvimexMessageId melvimexMessageId, bool doSave = false);

        /// <summary>
        /// Each Is/Set pair below tracks one marker: footer placed, fake attachment icon placed,
        /// and secure mail icon set. The setters accept a nullable message id, while the getters
        /// take a non-null one.
        /// </summary>
        bool IsMelvimexFooterPlaced(MailItem mailItem, MelvimexMessageId melvimexMessageId);

        bool SetMelvimexFoorterPlaced(MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false);

        bool IsFakeAttachmentIconPlaced(MailItem mailItem, MelvimexMessageId melvimexMessageId);

        bool SetFakeAttachmentIconPlaced(MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false);

        bool IsSecureMailIconSet(MailItem mailItem, MelvimexMessageId melvimexMessageId);

        bool SetSecureMailIconPlaced(MailItem mailItem, MelvimexMessageId? melvimexMessageId, bool doSave = false);
    }
}
