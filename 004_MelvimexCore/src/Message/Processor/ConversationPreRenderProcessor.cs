/*
 * Runs each registered conversation processor on a conversation, in registration order.
 * Registrations last for the instance's lifetime. A duplicate registration is kept and runs twice,
 * and with nothing registered Process does nothing.
 */
using System.Collections.Generic;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.Processor.Contracts;

namespace Melvimex.Core.Message.Processor;

public class ConversationPreRenderProcessor
    : IConversationPreRenderProcessor
        , IConversationAwareMultiProcessor
{
    private readonly List<IConversationAwareProcessor> _processors = new();

    public void Register(IConversationAwareProcessor processor)
    {
        _processors.Add(processor);
    }

    public void Process(IConversation conversation)
    {
        foreach (var processor in _processors)
        {
            processor.Process(conversation);
        }
    }
}
