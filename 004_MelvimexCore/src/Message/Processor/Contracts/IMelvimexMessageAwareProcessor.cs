/*
 * One step that works on an attachment-aware message, identified by its Guid, and returns nothing.
 */
using System;
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Core.Message.Processor.Contracts
{
    public interface IMelvimexMessageAwareProcessor
    {
        void Process(IAttachmentAwareMelvimexMessage attachmentAwareMelvimexMessage, Guid melvimexMessageId);
    }
}
