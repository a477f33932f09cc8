/*
 * Hands a message with its attachments, together with its id, to each registered processor in
 * registration order. The processors return nothing and all receive the same object, so any change
 * one processor makes to the message is visible to the ones after it.
 */
using System;
using System.Collections.Generic;
using Melvimex.Core.Message.Model;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.Processor.Contracts;

namespace Melvimex.Core.Message.Processor;

public class MelvimexMessagePreSendProcessor : IMelvimexMessagePreSendProcessor
    , IMelvimexMessageAwareMultiProcessor
{
    private readonly List<IMelvimexMessageAwareProcessor> _processors = new();

    public void Register(IMelvimexMessageAwareProcessor processor)
    {
        _processors.Add(processor);
    }

    public void Process(
        IAttachmentAwareMelvimexMessage attachmentAwareMelvimexMessage,
        Guid melvimexMessageId)
    {
        foreach (var processor in _processors)
        {
            processor.Process(attachmentAwareMelvimexMessage, melvimexMessageId);
        }
    }
}
