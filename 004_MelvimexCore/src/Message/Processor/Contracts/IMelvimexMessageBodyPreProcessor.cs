namespace Melvimex.Core.Message.Processor.Contracts
{
    /// <summary>
    /// Runs the registered processors on a message body before it is used.
    /// </summary>
    public interface IMelvimexMessageBodyPreProcessor : IMelvimexMessageBodyAwareMultiProcessor
    {
    }
}
