/*
 * Appends the embedded sign card to a message body. When signing is enabled and the message's sign
 * session has uploaded documents, the card is fetched through the embedded card builder and
 * concatenated after the body. In every other case the body comes back unchanged.
 */
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;
using Melvimex.Configuration;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.Sign.Message.Builder.Contracts;
using Melvimex.Sign.Session.Provider.Contracts;

namespace Melvimex.Sign.Message.Processor
{
    public class MelvimexMessageEmbeddedCardProcessor : IMelvimexMessageBodyAwareProcessor
    {
        private readonly ISignSessionProvider _signSessionProvider;
        private readonly IEmbeddedCardBuilder _embeddedCardBuilder;
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfig;

        public MelvimexMessageEmbeddedCardProcessor(
            ISignSessionProvider signSessionProvider,
            IEmbeddedCardBuilder embeddedCardBuilder,
            IOptionsMonitor<SystemConfiguration> systemConfig
        )
        {
            _signSessionProvider = signSessionProvider;
            _embeddedCardBuilder = embeddedCardBuilder;
            _systemConfig = systemConfig;
        }

        public string Process(string melvimexMessageBody, Guid melvimexMessageId)
        {
            if (!_systemConfig.CurrentValue.EnableMelvimexSign)
            {
                return melvimexMessageBody;
            }

            var signSession = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId);

            if (signSession is null)
            {
                return melvimexMessageBody;
            }

            if (!signSession.ViewModel.HasUploadedDocuments)
            {
                return melvimexMessageBody;
            }

            // Process has a synchronous signature, so the asynchronous build runs on a thread pool
            // task and Result blocks until it finishes. A failure in the builder surfaces here as
            // an AggregateException that wraps it.
            var embeddedCardHtml = Task.Run(async () =>
            {
                var html = await _embeddedCardBuilder.Build(signSession.ViewModel.Documents, melvimexMessageId);
                return html;
            }).Result;

            // The card goes after the existing body: body "<p>Hi</p>" plus card "<div>x</div>"
            // gives "<p>Hi</p><div>x</div>".
            return melvimexMessageBody + embeddedCardHtml;
        }
    }
}
