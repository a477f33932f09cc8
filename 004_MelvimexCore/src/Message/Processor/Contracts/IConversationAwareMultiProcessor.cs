/*
 * Collects conversation processors via Register and exposes a Process with the same signature as
 * each IConversationAwareProcessor.
 */
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Messages;

namespace Melvimex.Core.Message.Processor.Contracts
{
    public interface IConversationAwareMultiProcessor
    {
        void Register(IConversationAwareProcessor processor);

        void Process(IConversation conversation);
    }
}
