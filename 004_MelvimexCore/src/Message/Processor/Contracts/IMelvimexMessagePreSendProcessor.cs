namespace Melvimex.Core.Message.Processor.Contracts
{
    /// <summary>
    /// Runs the registered processors on a message before it is sent.
    /// </summary>
    public interface IMelvimexMessagePreSendProcessor : IMelvimexMessageAwareMultiProcessor
    {
    }
}
