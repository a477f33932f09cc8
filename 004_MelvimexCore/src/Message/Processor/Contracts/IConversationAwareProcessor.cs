/*
 * A single step that processes a conversation and returns nothing.
 */
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Messages;

namespace Melvimex.Core.Message.Processor.Contracts
{
    public interface IConversationAwareProcessor
    {
        void Process(IConversation conversation);
    }
}
