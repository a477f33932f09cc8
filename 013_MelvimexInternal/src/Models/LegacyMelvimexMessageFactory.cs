/*
 * Builds message objects for callers that use the legacy factory interface. Create wraps an
 * incoming message around an identifier made from receive date, subject and mail entry id, and
 * CreateDraft returns an Outlook email draft model. Neither method keeps state.
 */
using System;
using Melvimex.Legacy;
using Melvimex.Messages;

namespace Melvimex.Internal.Models
{
    [Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public class LegacyMelvimexMessageFactory : ILegacyMelvimexMessageFactory
    {
        public IMelvimexMessage Create(
            MelvimexMessageId melvimexMessageId,
            string receiveDate,
            string subject,
            string mailEntryId
        )
        {
            // The constructor gets only the message id; the identifier is set afterwards in the
            // object initializer.
            return new MelvimexIncomingMessage(melvimexMessageId)
            {
                Identifier = new MelvimexIncomingIdentifier(receiveDate, subject, mailEntryId)
            };
        }

        /// <summary>
        /// Drafts default to not being sent with Melvimex.
        /// </summary>
        public IMelvimexDraftMessage CreateDraft(MelvimexMessageId melvimexMessageId, bool sendWithMelvimex = false)
        {
            return new MelvimexMessageOutlookEmail(melvimexMessageId, sendWithMelvimex);
        }
    }
}
