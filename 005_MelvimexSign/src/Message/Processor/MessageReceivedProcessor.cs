/*
 * Handles a received message in the hosted sign view. When signing is enabled, it finds the sign
 * attachment among the message's files, then downloads and parses it. It then asks the get
 * controller to fetch each listed document into the view model. A missing attachment, or one that
 * parses to null, ends the call with no documents fetched.
 */
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;
using Melvimex.Configuration;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Message.Finder;
using Melvimex.Sign.Message.Reader;
using Melvimex.Sign.Presentation.ViewModel;

namespace Melvimex.Sign.Message.Processor
{
    public class MessageReceivedProcessor
    {
        private readonly SignAttachmentFinder _signAttachmentFinder;
        private readonly SignAttachmentReader _signAttachmentReader;
        private readonly IGetController _getController;
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;

        public MessageReceivedProcessor(
            SignAttachmentFinder signAttachmentFinder,
            SignAttachmentReader signAttachmentReader,
            IGetController getController,
            IOptionsMonitor<SystemConfiguration> systemConfiguration
        )
        {
            _signAttachmentFinder = signAttachmentFinder;
            _signAttachmentReader = signAttachmentReader;
            _getController = getController;
            _systemConfiguration = systemConfiguration;
        }

        public async Task Process(MelvimexSignHostedViewModel viewModel)
        {
            if (!_systemConfiguration.CurrentValue.EnableMelvimexSign)
            {
                return;
            }


            var file = _signAttachmentFinder.Find(viewModel.Message.AttachedFiles);

            if (file == null)
            {
                return;
            }

            var attachment = await _signAttachmentReader.Read(file);

            if (attachment == null)
            {
                return;
            }

            // Documents are fetched one at a time in attachment order, and an exception from one
            // fetch stops the remaining ones.
            foreach (var document in attachment.Documents)
            {
                await _getController.Get(viewModel, document);
            }
        }
    }
}
