/*
 * Registers body processors and exposes the same Process signature they each have: a body string
 * and a Guid in, a string out.
 */
using System;

namespace Melvimex.Core.Message.Processor.Contracts
{
    public interface IMelvimexMessageBodyAwareMultiProcessor
    {
        void Register(IMelvimexMessageBodyAwareProcessor processor);

        string Process(string melvimexMessageBody, Guid melvimexMessageId);
    }
}
