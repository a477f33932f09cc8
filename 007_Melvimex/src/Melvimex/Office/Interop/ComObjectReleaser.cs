/*
 * Routes typed release requests for Outlook, Word and Redemption COM objects into one shared
 * routine that calls Marshal.ReleaseComObject. Almost every TryRelease overload forwards its
 * argument to TryReleaseObject. The Explorer overload does nothing, and the _NameSpace and
 * _Application overloads are marked obsolete as compile errors and throw if reached anyway.
 * TryReleaseObject ignores null and non-COM values, runs each release under a static lock shared
 * by every instance, and logs failures instead of rethrowing them. The injected logger is the only
 * per-instance state, and it is used only on that failure path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Word;
using Redemption;

using _Application = Microsoft.Office.Interop.Outlook._Application;
using AddressEntry = Microsoft.Office.Interop.Outlook.AddressEntry;
using Attachment = Microsoft.Office.Interop.Outlook.Attachment;
using Attachments = Microsoft.Office.Interop.Outlook.Attachments;
using Items = Microsoft.Office.Interop.Outlook.Items;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;
using Recipient = Microsoft.Office.Interop.Outlook.Recipient;
using Recipients = Microsoft.Office.Interop.Outlook.Recipients;
using Selection = Microsoft.Office.Interop.Outlook.Selection;
using Word = Microsoft.Office.Interop.Word;

namespace Melvimex.Office.Interop
{
    /// <inheritdoc cref="IComObjectReleaser" />
    [ExcludeFromCodeCoverage]
    public class ComObjectReleaser : IComObjectReleaser, IOfficeComObjectReleaser, IGenericComObjectReleaser, IRedemptionComObjectReleaser
    {
        /// <summary>
        /// The object used as the <c>lock</c> statement parameter
        /// in <see cref="TryReleaseObject(object)" />.
        /// </summary>
        private static readonly object tryReleaseObjectLock = new object();

        /// <summary>
        /// The instance used for logging.
        /// </summary>
        private readonly ILogger<ComObjectReleaser> _logger;

        /// <summary>
        /// Constructor used by DI.
        /// </summary>
        /// <param name="logger" />
        public ComObjectReleaser(ILogger<ComObjectReleaser> logger)
        {
            // Stored for the error path in TryReleaseObject; nothing else in the class reads it.
            _logger = logger;
        }

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(MailItem)" />
        public void TryRelease(MailItem obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Items)" />
        public void TryRelease(Items obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Inspector)" />
        public void TryRelease(Inspector obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Inspectors)" />
        public void TryRelease(Inspectors obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(AddressEntry)" />
        public void TryRelease(AddressEntry obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(PropertyAccessor)" />
        public void TryRelease(PropertyAccessor obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(UserProperties)" />
        public void TryRelease(UserProperties obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(UserProperty)" />
        public void TryRelease(UserProperty obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Selection)" />
        public void TryRelease(Selection obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDOUserProperty)" />
        public void TryRelease(RDOUserProperty obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDOUserProperties)" />
        public void TryRelease(RDOUserProperties obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Explorer)" />
        public void TryRelease(Explorer obj) { }

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDORecipient)" />
        public void TryRelease(RDORecipient obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDORecipients)" />
        public void TryRelease(RDORecipients obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDOSelectNamesDialog)" />
        public void TryRelease(RDOSelectNamesDialog obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDOAddressEntry)" />
        public void TryRelease(RDOAddressEntry obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDOContactItem)" /> 
        public void TryRelease(RDOContactItem obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(MAPIFolder)" /> 
        public void TryRelease(MAPIFolder obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Document)" /> 
        public void TryRelease(Document obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Bookmarks)" /> 
        public void TryRelease(Bookmarks obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Bookmark)" /> 
        public void TryRelease(Bookmark obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Window)" /> 
        public void TryRelease(Window obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Attachment)" /> 
        public void TryRelease(Attachment obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Attachments)" /> 
        public void TryRelease(Attachments obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Word.Selection)" /> 
        public void TryRelease(Word.Selection obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDOMail)" />
        public void TryRelease(RDOMail obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(RDOSession)" />
        public void TryRelease(RDOSession obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(_NameSpace)" />
        [Obsolete("We should never release NameSpace.", true)]
        public void TryRelease(_NameSpace obj) => throw new NotImplementedException("We should never release NameSpace.");

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(_Application)" />
        [Obsolete("We should never release Application.", true)]
        public void TryRelease(_Application obj) => throw new NotImplementedException("We should never release Application.");

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Recipient)" />
        public void TryRelease(Recipient obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Recipients)" />
        public void TryRelease(Recipients obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(ExchangeUser)" />
        public void TryRelease(ExchangeUser obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(ExchangeDistributionList)" />
        public void TryRelease(ExchangeDistributionList obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Store)" />
        public void TryRelease(Store obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Stores)" />
        public void TryRelease(Stores obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Account)" />
        public void TryRelease(Account obj) => TryReleaseObject(obj);

        /// <inheritdoc cref="IComObjectReleaser.TryRelease(Accounts)" />
        public void TryRelease(Accounts obj) => TryReleaseObject(obj);

        /// <summary>
        /// Releases the given <c>object</c>
        /// if it is a COM object without throwing any exceptions.
        /// </summary>
        /// <param name="obj">
        /// A <c>object</c> to release.
        /// </param>
        [Obsolete("Use TryRelease(T obj) instead.")]
        public void TryReleaseObject(object obj)
        {
            // The null test must come first because Marshal.IsComObject throws on a null argument,
            // and the short-circuiting || keeps that call from running. Plain managed objects make
            // IsComObject return false and are skipped, since ReleaseComObject would reject them
            // with an exception.
            if (obj == null || !Marshal.IsComObject(obj))
            {
                // Returning quietly here lets callers pass references that may be null or not
                // COM-backed without checking first.
                return;
            }

            // The lock object is static, so releases are serialized across all ComObjectReleaser
            // instances. That includes the separate scoped instances created for each releaser
            // interface registered in ServiceCollectionExtensions, which would not share an
            // instance field.
            lock (tryReleaseObjectLock) {
                // The try sits inside the lock, so a throwing release still leaves the lock
                // through the normal end of the lock block.
                try
                {
                    // ReleaseComObject decrements the reference count of the runtime callable
                    // wrapper. Once that count reaches zero, the wrapper detaches from its COM
                    // object, and any later call through obj or any other reference to the same
                    // wrapper throws InvalidComObjectException. Callers must therefore stop using
                    // the object after passing it here.
                    Marshal.ReleaseComObject(obj);
                }
                catch(System.Exception ex)
                {
                    // Every exception is logged and swallowed, so TryReleaseObject never throws to
                    // its caller, and cleanup code that releases several objects in a row keeps
                    // going.
                    _logger.LogError(ex);
                }
            }
        }
    }
}
