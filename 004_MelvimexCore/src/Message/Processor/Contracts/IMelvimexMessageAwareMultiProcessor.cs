/*
 * Collects message processors via Register and exposes a Process taking a message and its Guid,
 * with the same signature as each registered processor.
 */
using System;
using Melvimex.Core.Message.Model.Contracts;

namespace Melvimex.Core.Message.Processor.Contracts
{
    public interface IMelvimexMessageAwareMultiProcessor
    {
        void Register(IMelvimexMessageAwareProcessor processor);

        void Process(IAttachmentAwareMelvimexMessage attachmentAwareMelvimexMessage, Guid melvimexMessageId);
    }
}
