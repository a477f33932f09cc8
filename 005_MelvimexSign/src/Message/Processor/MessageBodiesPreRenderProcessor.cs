/*
 * Removes the sign fallback block from received message bodies. The work happens only when signing
 * is enabled and the conversation has a file whose name equals the sign attachment name. Each
 * non-empty message body is parsed with HtmlAgilityPack, and every div whose integration attribute
 * equals the sign marker value is removed. The body is then rewritten from the parsed document.
 * Any exception is logged and does not propagate to the caller.
 */
using HtmlAgilityPack;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using Melvimex.Configuration;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.Sign.Properties;

namespace Melvimex.Sign.Message.Processor
{
    public class MessageBodiesPreRenderProcessor : IConversationAwareProcessor
    {
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
        private readonly IResourceProviderFacade _resourceProviderFacade;

        public MessageBodiesPreRenderProcessor(
            IOptionsMonitor<SystemConfiguration> systemConfiguration,
            IResourceProviderFacade resourceProviderFacade
        )
        {
            _systemConfiguration = systemConfiguration;
            _resourceProviderFacade = resourceProviderFacade;
        }

        public void Process(IConversation conversation)
        {
            if (!_systemConfiguration.CurrentValue.EnableMelvimexSign)
            {
                return;
            }

            if (conversation is null)
            {
                return;
            }

            try
            {

                if (conversation is null || !conversation.FileNames.Any(x => x == Properties.Resources.MelvimexSign_AttachmentName))
                {
                    return;
                }

                // Messages with a null or empty body are skipped because there is nothing to
                // parse.
                foreach (var msg in conversation.Messages.Where(x => !string.IsNullOrEmpty(x.Body)))
                {
                    var doc = new HtmlDocument();
                    doc.LoadHtml(msg.Body);
                    doc.DocumentNode
                        .Descendants("div")
                        .Where(node => node.GetAttributeValue(_resourceProviderFacade.GetString("melvimexDataIntegrationAttribute"), string.Empty).Equals(Properties.Resources.MelvimexSign_DataIntegrationAttributeValue, StringComparison.InvariantCulture))
                        .ToList()
                        .Map(node =>
                        {
                            node.Remove();
                            // The body is rewritten after each removal, so when the loop ends it
                            // reflects every removed block. A body with no matching div keeps its
                            // original text.
                            msg.Body = doc.DocumentNode.OuterHtml;

                            Common.MelvimexCore.Get<Common.Interfaces.ILogger>().LogMessage($"Removed fallback 'data-melvimex-sign-integration' html block in incoming message {msg.Id} for conversation {conversation.ConversationId}", Common.Types.ELogLevel.Info);
                        });
                }
            }
            catch (System.Exception exception)
            {
                Common.MelvimexCore.Get<Common.Interfaces.ILogger>().LogException(exception);
            }
        }
    }
}
