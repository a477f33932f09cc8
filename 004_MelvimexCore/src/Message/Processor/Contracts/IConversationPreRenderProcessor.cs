namespace Melvimex.Core.Message.Processor.Contracts
{
    /// <summary>
    /// Runs the registered processors on a conversation before it is rendered.
    /// </summary>
    public interface IConversationPreRenderProcessor : IConversationAwareMultiProcessor
    {
    }
}
