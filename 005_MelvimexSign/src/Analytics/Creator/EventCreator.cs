/*
 * Builds the bare analytics event payloads and returns null when the identifying values are
 * missing, so the logger wrapper can write an error and skip the event. The required values differ
 * per event: document-updated needs both ids, recipient-updated needs at least one, downloaded
 * needs the document uuid, and role-updated needs none.
 */
using System;
using Melvimex.Analytics.Models.Com.Melvimex;

namespace Melvimex.Sign.Analytics.Creator;

public static class EventCreator
{
    public static DocumentUpdated CreateDocumentUpdatedEvent(string documentUuid, string senderUuid, DocumentUpdated.EAction action)
    {
        // Both ids must be non-blank; a blank sender uuid alone is enough to return null.
        return (string.IsNullOrWhiteSpace(documentUuid) || string.IsNullOrWhiteSpace(senderUuid))
            ? null
            : new DocumentUpdated
            {
                DocumentUuid = documentUuid,
                SenderUuid = senderUuid,
                Action = action
            };
    }

    public static RecipientUpdated CreateRecipientUpdated(string recipientUuid, string recipientCorrelationId, RecipientUpdated.EUpdateType updatedType)
    {
        // The && makes this null only when both ids are blank. Example: a null recipient uuid with
        // correlation id "123" still builds an event.
        return string.IsNullOrWhiteSpace(recipientCorrelationId) && string.IsNullOrWhiteSpace(recipientUuid)
            ? null
            : new RecipientUpdated
            {
                RecipientUuid = recipientUuid,
                RecipientCorrelationId = recipientCorrelationId,
                UpdateType = updatedType
            };
    }

    public static SignRecipientRoleUpdated CreateSignRecipientRoleUpdated(string recipientUuid, string recipientCorrelationId, SignRecipientRoleUpdated.EUpdatedRole updatedRole)
    {
        // No check here, so an event is returned even when both ids are blank.
        return new SignRecipientRoleUpdated
        {
            RecipientUuid = recipientUuid,
            RecipientCorrelationId = recipientCorrelationId,
            UpdatedRole = updatedRole
        };
    }

    public static DocumentDownloaded CreateDocumentDownloadedEvent(string documentUuid, DocumentDownloaded.EDocumentType type)
    {
        return string.IsNullOrWhiteSpace(documentUuid)
            ? null
            : new DocumentDownloaded
            {
                DocumentUuid = documentUuid,
                DocumentType = type,
            };
    }
}
