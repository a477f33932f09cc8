/*
 * Turns document and recipient actions into analytics events queued through the analytics logger.
 * Each public method picks an action or document type and funnels into a private builder that
 * first builds the event with EventCreator, writes an error and stops if it is null, then builds
 * the context with ContextCreator and hands both to Log. The instance id is read from
 * configuration at the moment of each event. Log catches failures from the queueing call only;
 * building the event and the context happens outside that try. Recipient changes are found by
 * comparing email strings between the new and previous recipient lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Core.Analytics.Model;
using Melvimex.Extensions.Analytics;
using Melvimex.Mail;
using Melvimex.Recipients;
using Melvimex.Sign.Analytics.Creator;
using Melvimex.Sign.Analytics.Logger.Contracts;
using Melvimex.Sign.Analytics.Model;
using Melvimex.Sign.Analytics.Tracking;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Analytics.Logger;

public class AnalyticsLoggerWrapper : IAnalyticsLoggerWrapper
{
    private readonly IAnalyticsLogger _analyticsLogger;
    /// <summary>
    /// Read through CurrentValue on every event, so the instance id follows configuration reloads.
    /// </summary>
    private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
    private readonly ILogger _logger;

    public AnalyticsLoggerWrapper(IAnalyticsLogger analyticsLogger, IOptionsMonitor<SystemConfiguration> systemConfiguration,
        ILogger logger)
    {
        _analyticsLogger = analyticsLogger;
        _systemConfiguration = systemConfiguration;
        _logger = logger;
    }

    /// <summary>
    /// Log a ButtonClicked and a ContextButtonClicked event, with the provided buttonId
    /// </summary>
    /// <param name="buttonId">The Id of the button that has been clicked</param>
    /// <param name="account">The logged in user</param>
    public void LogButtonClicked(string buttonId, IAccount account)
    {
        // An unknown buttonId gives null tracking data, so the control name here and the screen id
        // and name below all pass through as null.
        var preEventData = Core.Analytics.Creator.EventCreator.CreateButtonClickedEvent(buttonId, UserControlTrackingWrapper.GetTrackingData(buttonId)?.ControlName);
        // When the core creator returns no event, nothing is logged, and unlike the other paths no
        // error message is written.
        if (preEventData is null) return;
        var contextData = Core.Analytics.Creator.ContextCreator.CreateContextButtonClicked(new ButtonClickedEventContextualData
        {
            InstanceId = _systemConfiguration.CurrentValue.InstanceId,
            ScreenId = UserControlTrackingWrapper.GetTrackingData(buttonId)?.ScreenId,
            ScreenName = UserControlTrackingWrapper.GetTrackingData(buttonId)?.ScreenName,
            Account = account
        });
        Log(preEventData, preEventData.GetSchema(), contextData, account);
    }

    /// <inheritdoc/>
    public void LogDocumentAdded(Document.Model.Document document, IEnumerable<Document.Model.Document> documents,
        IAccount account)
    {
        // The four document-updated entry points differ only in the action they pass on.
        LogDocumentUpdated(document, documents, account, DocumentUpdated.EAction.ADDED);
    }

    /// <inheritdoc/>
    public void LogDocumentRemoved(Document.Model.Document document, IEnumerable<Document.Model.Document> documents,
        IAccount account)
    {
        LogDocumentUpdated(document, documents, account, DocumentUpdated.EAction.REMOVED);
    }

    /// <inheritdoc/>
    public void LogDocumentSigningDeclined(Document.Model.Document document, IEnumerable<Document.Model.Document> documents,
        IAccount account)
    {
        LogDocumentUpdated(document, documents, account, DocumentUpdated.EAction.DECLINED);
    }
    
    /// <inheritdoc/>
    public void LogDocumentSigned(Document.Model.Document document, IEnumerable<Document.Model.Document> documents,
        IAccount account)
    {
        LogDocumentUpdated(document, documents, account, DocumentUpdated.EAction.SIGNED);
    }

    /// <inheritdoc/>
    public void LogDocumentDownloadedOriginal(DocumentViewModel document, IEnumerable<DocumentViewModel> documents,
        IAccount account)
    {
        // The three download entry points differ only in the document type they pass on.
        LogDocumentDownloaded(document, documents, account, DocumentDownloaded.EDocumentType.ORIGINAL);
    }

    /// <inheritdoc/>
    public void LogDocumentDownloadedSigned(DocumentViewModel document, IEnumerable<DocumentViewModel> documents,
        IAccount account)
    {
        LogDocumentDownloaded(document, documents, account, DocumentDownloaded.EDocumentType.SIGNED);
    }

    /// <inheritdoc/>
    public void LogDocumentDownloadedAudit(DocumentViewModel document, IEnumerable<DocumentViewModel> documents,
        IAccount account)
    {
        LogDocumentDownloaded(document, documents, account, DocumentDownloaded.EDocumentType.AUDIT);
    }

    /// <inheritdoc/>
    public void LogRecipientsChanged(IEnumerable<IMelvimexRecipient> recipients,
        IEnumerable<RecipientViewModel> oldRecipients, IEnumerable<Document.Model.Document> documents, IAccount account)
    {
        // The guard returns when either list is null, so the Where calls below never see a null
        // list.
        if (recipients is null || oldRecipients is null)
        {
            string errorMessage = "Could not create a RecipientsUpdated tracking event";
            _logger.LogMessage($"{errorMessage}", Common.Types.ELogLevel.Error);
            return;
        }

        // Matching is exact string equality between the new recipient's canonical email and the
        // old recipient's Email. Example: old {a, b} and new {b, c} log c as ADDED and a as
        // REMOVED; b is unchanged and logs nothing. The old email list is rebuilt for each new
        // recipient.
        foreach (var recipient in recipients.Where(r =>
                     !oldRecipients.Select(x => x.Email).Contains(r.GetContact()?.EmailAddress?.Canonical)))
        {
            // The recipient guid is always null here, so the event is identified by the hashed
            // email alone. The old recipient list, not the new one, becomes the recipient context.
            LogRecipientUpdated(oldRecipients, documents, recipient.GetContact()?.EmailAddress?.Canonical, null, RecipientUpdated.EUpdateType.ADDED, account);
        }

        // A previous recipient flagged as the current user is never reported as removed.
        foreach (var recipient in oldRecipients.Where(r =>
                     !recipients.Select(x => x.GetContact()?.EmailAddress?.Canonical).Contains(r.Email) && !r.IsCurrentUser))
        {
            LogRecipientUpdated(oldRecipients, documents, recipient.Email, null, RecipientUpdated.EUpdateType.REMOVED, account);
        }
    }

    private void LogDocumentUpdated(Document.Model.Document updatedDocument, IEnumerable<Document.Model.Document> documents,
        IAccount account, DocumentUpdated.EAction action)
    {
        // The account id serves as the sender uuid, so a null account or a null document produces
        // no event and only an error message.
        var preEventData = EventCreator.CreateDocumentUpdatedEvent(updatedDocument?.Uuid, account?.AccountId, action);
        if (preEventData is null)
        {
            string errorMessage = $"Could not create a {nameof(DocumentUpdated)} tracking event for document with uuid {updatedDocument?.Uuid} for the user with account id {account?.AccountId}";
            _logger.LogMessage($"{errorMessage}", Common.Types.ELogLevel.Error);
            return;
        }

        // Reaching here means the event was built, so updatedDocument is non-null and its Uuid is
        // not blank. The updated document is excluded, so the context describes only the other
        // documents; the filter is lazy and runs inside the context creator.
        var filteredDocuments = documents?.Where(doc => doc.Uuid != updatedDocument.Uuid);
        var context = ContextCreator.CreateContextDocumentUpdated(new DocumentUpdatedEventContextualData
        {
            InstanceId = _systemConfiguration.CurrentValue.InstanceId,
            Account = account,
            Documents = filteredDocuments
        });
        Log(preEventData, preEventData.GetSchema(), context, account);
    }

    private void LogRecipientUpdated(IEnumerable<RecipientViewModel> recipients, IEnumerable<Document.Model.Document> documents,
        string recipientEmail, string recipientGuid, RecipientUpdated.EUpdateType updateType, IAccount account)
    {
        // The correlation id is the string form of the EmailAddress's hash code, so the event
        // carries that number rather than the email itself.
        var emailHashCode = new EmailAddress(recipientEmail).GetHashCode().ToString();
        var preEventData = EventCreator.CreateRecipientUpdated(recipientGuid, emailHashCode, updateType);
        if (preEventData is null)
        {
            string errorMessage = $"Could not create a {nameof(RecipientUpdated)} tracking event for recipient with email {recipientEmail}";
            _logger.LogMessage($"{errorMessage}", Common.Types.ELogLevel.Error);
            return;
        }

        var context = ContextCreator.CreateContextRecipientUpdated(new RecipientUpdatedEventContextualData
        {
            InstanceId = _systemConfiguration.CurrentValue.InstanceId,
            Account = account,
            BccOfConversationUuid = null,
            Documents = documents,
            Recipients = recipients
        });
        Log(preEventData, preEventData.GetSchema(), context, account);
    }

    /// <summary>
    /// The recipient argument is used only in the error message; the event takes the email, guid
    /// and role given separately, and the context takes the full recipient list.
    /// </summary>
    public void LogRecipientRoleUpdated(RecipientViewModel recipient, IEnumerable<RecipientViewModel> recipients, IEnumerable<Document.Model.Document> documents, string recipientEmail,
        string recipientGuid, SignRecipientRoleUpdated.EUpdatedRole updatedRole, IAccount account)
    {
        var emailHashCode = new EmailAddress(recipientEmail).GetHashCode().ToString();
        var preEventData = EventCreator.CreateSignRecipientRoleUpdated(recipientGuid, emailHashCode, updatedRole);
        if (preEventData is null)
        {
            string errorMessage = $"Could not create a RecipientRoleUpdated tracking event for recipient with email {recipient.Email}";
            _logger.LogMessage($"{errorMessage}", Common.Types.ELogLevel.Error);
            return;
        }

        var context = ContextCreator.CreateContextSignRecipientRoleUpdated(new SignRecipientRoleUpdatedEventContextualData
        {
            InstanceId = _systemConfiguration.CurrentValue.InstanceId,
            Documents = documents,
            Account = account,
            Recipients = recipients
        });
        Log(preEventData, preEventData.GetSchema(), context, account);
    }

    private void LogDocumentDownloaded(DocumentViewModel downloadedDocument, IEnumerable<DocumentViewModel> documents,
        IAccount account, DocumentDownloaded.EDocumentType documentType)
    {
        // The ?. guards only the view model; a non-null view model must carry a non-null Document.
        var preEventData = EventCreator.CreateDocumentDownloadedEvent(downloadedDocument?.Document.Uuid, documentType);
        if (preEventData is null)
        {
            string errorMessage = $"Could not create a {nameof(DocumentDownloaded)} " +
                                  $"tracking event for document with uuid {downloadedDocument?.Document.Uuid}";
            _logger.LogMessage($"{errorMessage}", Common.Types.ELogLevel.Error);
            return;
        }

        // All documents, including the downloaded one, go into the document context, unlike
        // LogDocumentUpdated, and the downloaded document's own recipients become the recipient
        // context.
        var context = ContextCreator.CreateContextDocumentDownloaded(new DocumentDownloadedEventContextualData
        {
            InstanceId = _systemConfiguration.CurrentValue.InstanceId,
            Account = account,
            Documents = documents,
            Recipients = downloadedDocument?.Recipients
        });

        Log(preEventData, preEventData.GetSchema(), context, account);
    }

    private void Log(object preEventData, string schema, object context, IAccount account)
    {
        // An exception from the queueing call is written to the logger and not rethrown, so the
        // calling action continues; a null account sends a null account id.
        try
        {
            _analyticsLogger.LogAnalyticsEventInQueue(preEventData, schema, context, account?.AccountId);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }
}
