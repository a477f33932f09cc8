/*
 * Chains the registered body processors. Each one receives the previous one's output together with
 * the message id, and the last output is returned. With no processors registered, the input body
 * comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.Processor.Contracts;

namespace Melvimex.Core.Message.Processor;

public class MelvimexMessageBodyPreProcessor : IMelvimexMessageBodyPreProcessor, IMelvimexMessageBodyAwareMultiProcessor
{
    private readonly List<IMelvimexMessageBodyAwareProcessor> _processors = new();

    public void Register(IMelvimexMessageBodyAwareProcessor processor)
    {
        _processors.Add(processor);
    }

    public string Process(
        string melvimexMessageBody,
        Guid melvimexMessageId)
    {
        // With processors A then B, the result is B.Process(A.Process(body, id), id).
        return _processors.Aggregate(
            melvimexMessageBody,
            (current, processor) => processor.Process(current, melvimexMessageId));
    }
}
