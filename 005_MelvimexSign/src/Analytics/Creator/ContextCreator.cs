/*
 * Builds the analytics context objects for document-updated, recipient-updated,
 * recipient-role-updated and document-downloaded events from the contextual-data bags filled by
 * the logger wrapper. Each public creator combines shared core creators for conversation,
 * delegation and instance contexts with two private helpers that turn documents and recipient view
 * models into context lists. Both helpers return null, not an empty list, when their input is null
 * or empty, so a context can hold a null list. Each creator is a pure mapping with no state of its
 * own, so the same input always builds an equal context.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Core.Analytics.Creator;
using Melvimex.Sign.Analytics.Converter;
using Melvimex.Sign.Analytics.Model;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Analytics.Creator;

public static class ContextCreator
{
    /// <summary>
    /// Conversation id and BCC uuid are passed through as given; LogDocumentUpdated leaves both
    /// unset, so on that path the conversation context is built from two nulls.
    /// </summary>
    public static ContextDocumentUpdated CreateContextDocumentUpdated(DocumentUpdatedEventContextualData documentUpdatedEventContextualData)
    {
        return new ContextDocumentUpdated
        {
            ConversationContext = Core.Analytics.Creator.ContextCreator.CreateConversationContext(documentUpdatedEventContextualData.ConversationId, documentUpdatedEventContextualData.BccOfConversationUuid),
            DocumentContext = CreateDocumentContexts(documentUpdatedEventContextualData.Documents),
            DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(documentUpdatedEventContextualData.Account),
            ZofpDraftContextClient = null,
            ZofpInstanceContextClient = Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(documentUpdatedEventContextualData.InstanceId)
        };
    }
    
    /// <summary>
    /// Unlike the document contexts, this one carries no conversation context, only documents,
    /// delegation, instance and the recipient list.
    /// </summary>
    public static ContextRecipientUpdated CreateContextRecipientUpdated(RecipientUpdatedEventContextualData recipientUpdatedEventContextualData)
    {
        return new ContextRecipientUpdated
        {
            DocumentContext = CreateDocumentContexts(recipientUpdatedEventContextualData.Documents),
            DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(recipientUpdatedEventContextualData.Account),
            ZofpDraftContextClient = null,
            ZofpInstanceContextClient = Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(recipientUpdatedEventContextualData.InstanceId),
            RecipientContextClient = CreateRecipientContexts(recipientUpdatedEventContextualData.Recipients),
        };
    }
    
    public static ContextSignRecipientRoleUpdated CreateContextSignRecipientRoleUpdated(SignRecipientRoleUpdatedEventContextualData signRecipientRoleUpdatedEventContextualData)
    {
        return new ContextSignRecipientRoleUpdated
        {
            DocumentContext = CreateDocumentContexts(signRecipientRoleUpdatedEventContextualData.Documents),
            DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(signRecipientRoleUpdatedEventContextualData.Account),
            ZofpDraftContextClient = null,
            ZofpInstanceContextClient = Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(signRecipientRoleUpdatedEventContextualData.InstanceId),
            RecipientContextClient = CreateRecipientContexts(signRecipientRoleUpdatedEventContextualData.Recipients),
        };
    }
    
    /// <summary>
    /// Documents whose Uuid is null, blank or whitespace, or that are null themselves, are dropped.
    /// An unmapped status becomes the enum's default (zero) value through GetValueOrDefault instead
    /// of null. Example: three documents, one with a blank Uuid, give a list of two contexts.
    /// </summary>
    private static List<DocumentContext> CreateDocumentContexts(IEnumerable<Document.Model.Document> documents)
    {
        // Any runs before the filter, so a non-empty input whose documents all lack a Uuid returns
        // an empty list, not null. A lazy input is enumerated twice, once here and once by Where.
        var docs = documents != null && documents.Any()
            ? documents?
                .Where(x => !string.IsNullOrWhiteSpace(x?.Uuid))?
                .Select(doc => new DocumentContext
                {
                    DocumentUuid = doc.Uuid,
                    DocumentStatus = DocumentStatusConverter.ToContextDocumentStatus(doc.DocumentStatus).GetValueOrDefault()
                })
                .ToList()
            : null;
        return docs;
    }
    
    /// <summary>
    /// Documents must be non-null here, because Select is called on it before the helper's own null
    /// check. Each view model is unwrapped to its Document first.
    /// </summary>
    public static ContextDocumentDownloaded CreateContextDocumentDownloaded(DocumentDownloadedEventContextualData documentDownloadedEventContextualData)
    {
        return new ContextDocumentDownloaded
        {
            ConversationContext = Core.Analytics.Creator.ContextCreator.CreateConversationContext(documentDownloadedEventContextualData.ConversationId, documentDownloadedEventContextualData.BccOfConversationUuid),
            DocumentContext = CreateDocumentContexts(documentDownloadedEventContextualData.Documents.Select(dvm => dvm.Document)),
            DelegationContext = Core.Analytics.Creator.ContextCreator.CreateDelegationContext(documentDownloadedEventContextualData.Account),
            ZofpInstanceContextClient = Core.Analytics.Creator.ContextCreator.CreateZofpInstanceContext(documentDownloadedEventContextualData.InstanceId),
            RecipientContextClient = CreateRecipientContexts(documentDownloadedEventContextualData.Recipients),
            RecipientContextPlatform = null
        };
    }
    
    /// <summary>
    /// Every recipient becomes a context holding only its converted type; unlike documents, nothing
    /// is filtered out, and null or empty input gives null.
    /// </summary>
    private static List<RecipientContext> CreateRecipientContexts(IEnumerable<RecipientViewModel> recipients)
    {
        var recipientsList = recipients != null && recipients.Any()
            ? recipients.Select(recipient => new RecipientContext
                {
                    RecipientType = RecipientTypeConverter.ConvertToERecipientType(recipient)
                })
                .ToList()
            : null;
        return recipientsList;
    }
}
