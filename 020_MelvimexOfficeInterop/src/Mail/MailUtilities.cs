/*
 * Finds the Word document that edits a given Outlook mail, and the inspector window showing it.
 * GetWordEditorFromMail first checks the active explorer's inline response, then falls back to the
 * active inspector through GetInspector. Both paths accept a window only if its mail matches the
 * given one, as judged by AreEqual's message-id comparison. Errors from the Outlook calls are
 * mostly logged and turned into null results.
 */
namespace Melvimex.Office.Interop.Mail
{
    using Microsoft.Extensions.Logging;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Interop.Word;
    using System;
    using Melvimex.Messages;
    using Melvimex.Office.Interop.Messages;
    using Word = Microsoft.Office.Interop.Word;

    internal class MailUtilities : IMailUtilities
    {
        private readonly IComObjectManager _com;
        private readonly IMelvimexMessageIdResolver _melvimexMessageIdResolver;
        private readonly ILogger<MailUtilities> _logger;

        internal const string PR_ICON_INDEX = "http://schemas.microsoft.com/mapi/proptag/0x10800003";

        public MailUtilities(IComObjectManager comObjectManager, IMelvimexMessageIdResolver melvimexMessageIdResolver, ILogger<MailUtilities> logger)
        {
            _com = comObjectManager;
            _melvimexMessageIdResolver = melvimexMessageIdResolver;
            _logger = logger;
        }

        /// <summary>
        /// Returns null when neither an inline reply nor a Word-based inspector for this mail is
        /// found; the returned document is not released here, so the caller owns it.
        /// </summary>
        public Document GetWordEditorFromMail(MailItem mailItem)
        {
            if (mailItem is null)
            {
                _logger.LogWarning("mail was null when trying to get Word-editor.");
                return null;
            }

            Document wordEditor = null;

            try
            {
                var explorer = mailItem.Application.ActiveExplorer();

                // The inline response is used only when it is this same mail; a different inline
                // reply is logged, and the inspector path is tried instead.
                if (explorer?.ActiveInlineResponse is MailItem activeInlineResponse &&
                    AreEqual(mailItem, activeInlineResponse))
                {
                    wordEditor = explorer?.ActiveInlineResponseWordEditor as Document;
                }
                else if (explorer?.ActiveInlineResponse != null)
                {
                    _logger.LogWarning("Mailitem is not the same as the ActiveInlineResponse in the active Explorer.");
                }
                else
                {
                    _logger.LogInformation("Mailitem is not an Inline response.");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Unexpected error fetching word editor from explorer", ex);
            }

            // An exception in the explorer branch leaves wordEditor null, which also falls through
            // to the inspector lookup.
            if (wordEditor != null)
            {
                return wordEditor;
            }

            _logger.LogInformation("Mailitem is not an Inline response or ActiveInlineResponse does not match. Trying to get Inspector.");

            Inspector inspector = null;

            try
            {
                inspector = GetInspector(mailItem);

                if (inspector is null)
                {
                    _logger.LogWarning("Mailitem is no Inline response and has no Inspector.");
                    return null;
                }

                // Both checks must pass; an inspector using another editor returns null, and the
                // finally block still releases the inspector.
                if (inspector.IsWordMail() && inspector.EditorType == OlEditorType.olEditorWord)
                {
                    wordEditor = inspector.WordEditor as Document;
                }
                else
                {
                    _logger.LogWarning("Inspector is not a Wordmail.");
                    return null;
                }

                if (wordEditor is null)
                {
                    _logger.LogWarning("Failed to retrieve the Word document via both the Inspector and the active Explorer.");
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Unexpected error fetching word editor from inspector", ex);
            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the inspector
                // is always released while the document taken from it is returned.
                _com.Releaser.TryRelease(inspector);
            }

            return wordEditor;
        }

        /// <summary>
        /// Lets _com.Managed run GetInspector and reduce the result to whether a matching inspector
        /// was found.
        /// </summary>
        public bool HasInspector(MailItem mailItem)
        {
            return _com.Managed(
                () => GetInspector(mailItem),
                inspector => inspector != null);
        }

        /// <summary>
        /// Only the active inspector is considered: if another window is in front or it shows a
        /// non-mail item, the result is null even when this mail is open elsewhere.
        /// </summary>
        public Inspector GetInspector(MailItem mailItem)
        {
            Inspector inspector = null;

            try
            {
                // The apartment state is only logged for tracing; both branches go on to the same
                // call.
                if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA)
                {
                    _logger.LogTrace("Get inspector from STA thread");
                }
                else
                {
                    _logger.LogTrace("Get inspector from Non-STA thread");
                }

                inspector = mailItem.Application.ActiveInspector();
            }
            catch (Exception ex)
            {
                _logger.LogError("Unexpected error fetching inspector", ex);
            }

            if (inspector is null)
            {
                return null;
            }

            // These calls sit outside the try, so an exception from CurrentItem or the id
            // comparison reaches the caller.
            var activeInspectorMail = inspector.CurrentItem as MailItem;

            if (activeInspectorMail is null)
            {
                return null;
            }

            if (!AreEqual(activeInspectorMail, mailItem))
            {
                _logger.LogWarning("Mail item is not the same as the one in active inspector.");
                return null;
            }

            return inspector;
        }

        /// <summary>
        /// Two items count as equal when the resolver returns equal message ids for them;
        /// GetOrCreate is called on both items.
        /// </summary>
        private bool AreEqual(MailItem mail1, MailItem mail2)
        {
            var mailGuid1 = _melvimexMessageIdResolver.GetOrCreate(mail1);
            var mailGuid2 = _melvimexMessageIdResolver.GetOrCreate(mail2);

            return mailGuid1.Equals(mailGuid2);
        }
    }
}
