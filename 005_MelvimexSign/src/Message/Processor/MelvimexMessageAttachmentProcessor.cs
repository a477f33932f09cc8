/*
 * Adds the sign attachment to an outgoing message. Process requires a message. It then returns
 * without changing anything when the feature flag is off, the message has no sign session, or the
 * session has no uploaded documents. Otherwise it builds the attachment from the session's
 * document view models and adds it to the message as a file.
 */
using Microsoft.Extensions.Options;
using System;
using Melvimex.Configuration;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.Processor.Contracts;
using Melvimex.Sign.Message.Builder.Contracts;
using Melvimex.Sign.Session.Provider.Contracts;

namespace Melvimex.Sign.Message.Processor
{
    public class MelvimexMessageAttachmentProcessor : IMelvimexMessageAwareProcessor
    {
        private readonly ISignSessionProvider _signSessionProvider;
        private readonly ISignAttachmentBuilder _attachmentBuilder;
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfig;

        public MelvimexMessageAttachmentProcessor(
            ISignSessionProvider signSessionProvider,
            ISignAttachmentBuilder attachmentBuilder,
            IOptionsMonitor<SystemConfiguration> systemConfig
        )
        {
            _signSessionProvider = signSessionProvider;
            _attachmentBuilder = attachmentBuilder;
            _systemConfig = systemConfig;
        }

        public void Process(
            IAttachmentAwareMelvimexMessage attachmentAwareMelvimexMessage,
            Guid melvimexMessageId
        )
        {
            // The null check comes before the feature flag, so a null message throws even when
            // signing is disabled.
            if (attachmentAwareMelvimexMessage is null)
            {
                throw new ArgumentNullException(
                    nameof(attachmentAwareMelvimexMessage),
                    "Cannot process an attachment for an empty Melvimex message"
                );
            }

            if (!_systemConfig.CurrentValue.EnableMelvimexSign)
            {
                return;
            }

            var signSession = _signSessionProvider.ByMelvimexMessageId(melvimexMessageId);

            if (signSession is null)
            {
                return;
            }

            // Sessions without uploaded documents get no attachment at all, rather than one whose
            // documents list is empty.
            if (!signSession.ViewModel.HasUploadedDocuments)
            {
                return;
            }

            var attachment = _attachmentBuilder.Build(signSession.ViewModel.Documents);

            attachmentAwareMelvimexMessage.AddFile(attachment);
        }
    }
}
