/*
 * Builds analytics context objects from message models: one attachment context per file, violation
 * contexts for actions not flagged to be ignored, recipient contexts that exclude the sender, and
 * a draft context for an Outlook message. Each builder creates a new list or object. Field values
 * are mapped through Transform helper methods and a local verification-id switch.
 */
using System.Collections.Generic;
using System.Linq;
using Melvimex.Analytics.Models.Com.Melvimex;
using Melvimex.Analytics.Models.Com.Melvimex.Client;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Extensions;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Messages;
using Melvimex.Security;

namespace Melvimex.Internal.Analytics.Creator;

public static class ContextCreator
{
    public static List<AttachmentContext> CreateAttachmentContext(IList<IMelvimexFile> melvimexFiles)
    {
        List<AttachmentContext> attachmentContexts = new();

        foreach (IMelvimexFile melvimexFile in melvimexFiles)
        {
            // OnServerID becomes the attachment UUID, and the output keeps the input's order and
            // length.
            attachmentContexts.Add(new AttachmentContext { AttachmentUuid = melvimexFile.OnServerID });
        }

        return attachmentContexts;
    }

    public static List<BusinessRuleViolationContext> CreateBusinessRuleViolationContextClient(IReadOnlyList<IMelvimexActionBase> melvimexActions)
    {
        List<BusinessRuleViolationContext> businessRuleViolationContext = new();

        // Actions with ActionShouldBeIgnoredForAnalytics set are dropped, so the result can be
        // shorter than the input.
        foreach (IMelvimexActionBase melvimexAction in melvimexActions.Where(z => !z.ActionShouldBeIgnoredForAnalytics))
        {
            businessRuleViolationContext.Add(new BusinessRuleViolationContext
            {
                Blocking = melvimexAction.Blocking,
                BusinessRuleId = melvimexAction.Id,
                BusinessRuleType = melvimexAction.IsServerSideBusinessRule.TransformBusinessRuleType(),
                ViolationLevel = melvimexAction.ActionType.TransformViolationLevelContextClient(),
                ViolationStatus = melvimexAction.Handled.TransformHandledStatus(),
                ViolationType = melvimexAction.ViolationType.TransformViolationTypeContextClient()
            });
        }

        return businessRuleViolationContext;
    }

    public static List<RecipientContext> CreateRecipientContext(IReadOnlyList<IMelvimexRecipient>? melvimexRecipients, string senderEmailCanonical)
    {
        List<RecipientContext> recipientContext = new();

        // Null or empty input gives an empty list, never null.
        if (melvimexRecipients == null || melvimexRecipients.Count == 0)
        {
            return recipientContext;
        }

        // Recipients whose canonical address equals the sender's are skipped; string != compares
        // ordinally and case-sensitively.
        foreach (IMelvimexRecipient melvimexRecipient in melvimexRecipients.Where(z => z.Contact.EmailAddress.Canonical != senderEmailCanonical))
        {
            // Verification ids outside the known set produce a null access right type instead of
            // an error.
            recipientContext.Add(new RecipientContext
            {
                AccessRightType = TransformAccessType(melvimexRecipient.SelectedVerification.Id),
                RecipientType = melvimexRecipient.RecipientType.TransformRecipientType()
            });
        }

        return recipientContext;
    }

    /// <summary>
    /// When secureSendChanged is true the recorded flag is the inverse of the current
    /// SendWithMelvimex value, reflecting the state about to take effect.
    /// </summary>
    public static ZofpDraftContext CreateZofpDraftContext(IMelvimexMessageOutlookEmail melvimexMessage, bool secureSendChanged = false)
    {
        // The correlation id is the hash of the message id's string form, not the id itself. For
        // example, SendWithMelvimex true with secureSendChanged true records SecureSendEnabled as
        // false.
        return new ZofpDraftContext
        {
            DraftCorrelationId = new HashValueProvider().GetHashValue(new HashableValue(melvimexMessage.MelvimexMessageId.ToString())),
            DraftType = melvimexMessage.Conversation.DetermineDraftType(),
            SecureSendEnabled = secureSendChanged ? !melvimexMessage.SendWithMelvimex : melvimexMessage.SendWithMelvimex
        };
    }

    private static RecipientContext.EAccessRightType? TransformAccessType(string? verificationId)
    {
        // Matching is exact and case-sensitive, so a null id or an unlisted id such as lower-case
        // "email" yields null.
        return verificationId switch
        {
            "DefaultMelvimex" => RecipientContext.EAccessRightType.MELVIMEX,
            "ContactPassword" => RecipientContext.EAccessRightType.PASSWORD,
            "Email" => RecipientContext.EAccessRightType.EMAIL,
            "OrganizationVerificationSuggestionAccessCode" => RecipientContext.EAccessRightType.ORGANIZATION_ACCESS_CODE,
            "ContactSms" => RecipientContext.EAccessRightType.SMS,
            _ => null
        };
    }
}
