/*
 * Takes a message body and its message Guid and returns a body string.
 */
using System;

namespace Melvimex.Core.Message.Processor.Contracts
{
    public interface IMelvimexMessageBodyAwareProcessor
    {
        string Process(string melvimexMessageBody, Guid melvimexMessageId);
    }
}
