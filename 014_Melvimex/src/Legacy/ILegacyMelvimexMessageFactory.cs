/*
 * Obsolete factory that builds an IMelvimexMessage from an id, receive date, subject and mail
 * entry id. It also builds an IMelvimexDraftMessage from an id, with sendWithMelvimex defaulting
 * to false.
 */
using System;
using Melvimex.Messages;

namespace Melvimex.Legacy
{
    [System.Obsolete("DO NOT USE! Only here for legacy reasons.")]
    public interface ILegacyMelvimexMessageFactory
    {
        IMelvimexMessage Create(MelvimexMessageId melvimexMessageId, string receiveDate, string subject, string mailEntryId);

        IMelvimexDraftMessage CreateDraft(MelvimexMessageId melvimexMessageId, bool sendWithMelvimex = false);
    }
}
