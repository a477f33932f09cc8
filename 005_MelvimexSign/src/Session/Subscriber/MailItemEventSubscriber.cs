/*
 * Keeps the recipient lists of a signing session's documents in step with the recipients and
 * sender of the mail item they belong to. Subscribe attaches handlers to the publisher's
 * RecipientsChanged and SenderChanged events, and Unsubscribe detaches them. Both handlers find
 * the sign session and the active account by the mail item owner's id, and they do nothing when no
 * session is found. If a recipient removed from the mail item is a signer and a document is
 * already prepared, the user must confirm. Cancel puts those recipients back on the mail item,
 * while OK refreshes and prepares each document again. In every other case the document recipients
 * are simply refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Accounts;
using Melvimex.Interop.Model.Contracts;
using Melvimex.Interop.Publisher;
using Melvimex.Sign.Analytics.Converter;
using Melvimex.Sign.Analytics.Logger.Contracts;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Presentation.Factory.Contracts;
using Melvimex.Sign.Presentation.ViewModel;
using Melvimex.Sign.Session.Provider.Contracts;
using Melvimex.Core.Account.Provider.Contracts;
using Microsoft.Extensions.Logging;
using Melvimex.Localization.Properties;
using Recipient = Melvimex.Interop.Model.Recipient;

namespace Melvimex.Sign.Session.Subscriber
{
    public class MailItemEventSubscriber
    {
        private readonly MailItemEventPublisher _mailItemEventPublisher;
        private readonly ISignSessionProvider _signSessionProvider;
        private readonly IActiveAccountProvider _activeAccountProvider;
        private readonly IRecipientViewModelFactory _recipientViewModelFactory;
        private readonly IAnalyticsLoggerWrapper _analyticsLoggerWrapper;
        private readonly IPrepareController _prepareController;
        private readonly ILogger<MailItemEventSubscriber> _logger;

        public MailItemEventSubscriber(MailItemEventPublisher mailItemEventPublisher,
            ISignSessionProvider signSessionProvider,
            IActiveAccountProvider activeAccountProvider,
            IRecipientViewModelFactory recipientViewModelFactory,
            IAnalyticsLoggerWrapper analyticsLoggerWrapper,
            IPrepareController prepareController,
            ILogger<MailItemEventSubscriber> logger)
        {
            _mailItemEventPublisher = mailItemEventPublisher;
            _signSessionProvider = signSessionProvider;
            _activeAccountProvider = activeAccountProvider;
            _recipientViewModelFactory = recipientViewModelFactory;
            _analyticsLoggerWrapper = analyticsLoggerWrapper;
            _prepareController = prepareController;
            _logger = logger;
        }

        /// <summary>
        /// Each call adds the handlers once more, so calling it twice without Unsubscribe makes
        /// every event run twice.
        /// </summary>
        public void Subscribe()
        {
            _mailItemEventPublisher.RecipientsChanged += OnRecipientsChanged;
            _mailItemEventPublisher.SenderChanged += OnSenderChanged;
        }

        public void Unsubscribe()
        {
            _mailItemEventPublisher.RecipientsChanged -= OnRecipientsChanged;
            _mailItemEventPublisher.SenderChanged -= OnSenderChanged;
        }

        private async void OnRecipientsChanged(object sender, MailItemEventArgs e)
        {
            // Sessions are keyed by the id of the mail item's owner, so a mail item with no
            // signing session is ignored.
            var signSession = _signSessionProvider.ByInspectorSessionId(e.MailItem.Owner.Id);
            if (signSession == null)
            {
                return;
            }
         
            var account = _activeAccountProvider.ByInspectorSessionId(e.MailItem.Owner.Id);
            var documents = signSession.ViewModel.Documents;
            // Only the first document's recipients are used for analytics and for deciding on
            // removals. With no documents this is null, and the handler returns without logging
            // anything.
            var documentRecipients = documents.FirstOrDefault()?.Recipients;

            if (documentRecipients != null)
            {
                _analyticsLoggerWrapper.LogRecipientsChanged(e.MailItem?.Recipients?.Select(r => new MailItemRecipient(r)), documentRecipients, signSession.ViewModel.UploadedDocuments, account);
            }

            if (documentRecipients == null)
            {
                return;
            }

            var mailItemRecipients = e.MailItem.Recipients.ToList();
            var recipientsToRemove = documentRecipients.Where(rec => !rec.IsCurrentUser && !mailItemRecipients.IsAny(r => r.Email?.Equals(rec.Email, StringComparison.OrdinalIgnoreCase) == true));

            // The confirmation dialog appears only when a removed recipient is a signer and at
            // least one document is already prepared. Removing a non-signer, or removing anyone
            // before preparation, falls through to a plain refresh.
            if (recipientsToRemove.Any(rec => rec.Type == RecipientType.Signer) && documents.Any(doc => doc.IsPrepared))
            {
                await HandleRecipientsRemoval(e.MailItem, recipientsToRemove, documents, account);
            }

            else
            { 
                documents.Map(document =>
                {
                    RefreshRecipients(mailItemRecipients, document);
                });
            }
        }
        
        private void OnSenderChanged(object sender, MailItemEventArgs e)
        {
            var signSession = _signSessionProvider.ByInspectorSessionId(e.MailItem.Owner.Id);
            if (signSession == null)
            {
                return;
            }
            
            var documents = signSession.ViewModel.Documents;
            var account = _activeAccountProvider.ByInspectorSessionId(e.MailItem.Owner.Id);
            documents.Map(documentViewModel =>
            {
                // First throws if a document has no recipient marked as the current user. The
                // sender's address replaces that recipient's email in every document.
                documentViewModel.Recipients.First(r => r.IsCurrentUser)
                    .Email = account.EmailAddress.Canonical;
            });
            _logger.LogInformation("Sender changed to " + account.EmailAddress.Canonical);

        }

        private async Task HandleRecipientsRemoval(IMailItem mailItem, IEnumerable<RecipientViewModel> recipientsToRemove, IEnumerable<DocumentViewModel> documents, Melvimex.Accounts.IAccount account)
        {
            // The call blocks until the user chooses OK or Cancel.
            var result = MessageBox.Show(Localization.Properties.Resources.melvimexSign_PlaceholderRemovalNotificationCaption,
                Localization.Properties.Resources.melvimexSign_PlaceholderRemovalNotificationTitle, MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.Cancel)
            {
                // Each removed recipient is added back to the mail item, with its type converted
                // to the Outlook recipient type, so the mail item again matches the documents.
                mailItem.AddRecipients(recipientsToRemove.Select(rec => new Recipient(rec.Email, RecipientTypeConverter.ConvertToOutlookRecipientType(rec))));
                return;
            }

            // The recipients are read again from the mail item after the dialog closes.
            var mailItemRecipients = mailItem.Recipients.ToList();
            documents.Map(document =>
            {
                RefreshRecipients(mailItemRecipients, document);
            });

            // Documents are prepared one after another, and each Prepare call finishes before the
            // next document starts.
            foreach (var doc in documents)
            {
                await _prepareController.Prepare(doc, account);
            }
        }

        private void RefreshRecipients(List<IRecipient> mailItemRecipients, DocumentViewModel document)
        {
            foreach (var mailItemRecipient in mailItemRecipients)
            {
                // Mail recipients with an empty email are skipped. A recipient is added only when
                // no document recipient has exactly the same email string. The factory also
                // receives the current list for context.
                if (!string.IsNullOrEmpty(mailItemRecipient.Email) && !document.Recipients.Any(rec => rec.Email == mailItemRecipient.Email))
                {
                    var recipient = _recipientViewModelFactory.CreateFromRecipient(new MailItemRecipient(mailItemRecipient), document.Recipients);
                    document.Recipients.Add(recipient);
                }
            }

            // This second pass removes every recipient who is not the current user and whose email
            // no longer appears among the mail item's recipients.
            document.Recipients.Where(rvm => !rvm.IsCurrentUser && !mailItemRecipients.Select(r => r.Email).Contains(rvm.Email))
                .Map(rvm =>
                {
                    document.Recipients.Remove(rvm);
                });
        }
    }
}
