using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Core.Message.Model.Contracts;
using Melvimex.Core.Message.ViewModel.Contracts;
using Melvimex.Sign.Document.Builder;
using Melvimex.Sign.Document.Controller.Contracts;
using Melvimex.Sign.Document.Model;
using Melvimex.Sign.Message.DTO;
using Melvimex.Sign.Message.Finder;
using Melvimex.Sign.Message.Processor;
using Melvimex.Sign.Message.Reader;
using Melvimex.Sign.Presentation.ViewModel;
using Microsoft.Extensions.Options;
using Xunit;

namespace Melvimex.Tests.Sign
{
    /// <summary>
    /// Sign documents (part 005): a received message's Sign attachment leads to its documents being fetched,
    /// and the web app pages are addressed from the configured host.
    /// </summary>
    public class SignTests
    {
        private sealed class Options : IOptionsMonitor<SystemConfiguration>
        {
            public Options(SystemConfiguration value) => CurrentValue = value;
            public SystemConfiguration CurrentValue { get; }
            public SystemConfiguration Get(string name) => CurrentValue;
            public IDisposable OnChange(Action<SystemConfiguration, string> listener) => null;
        }

        private sealed class AttachedFile : IAttachedFileViewModel
        {
            private readonly string _content;
            public AttachedFile(string mimeType, string content) { MimeType = mimeType; _content = content; }
            public string MimeType { get; }
            public Task<MemoryStream> Download() => Task.FromResult(new MemoryStream(Encoding.UTF8.GetBytes(_content)));
        }

        private sealed class Message : IMessageViewModel
        {
            public IAccount Account => null;
            public IAccess Access => null;
            public IEnumerable<IAttachedFileViewModel> AttachedFiles { get; set; }
        }

        private sealed class RecordingGetController : IGetController
        {
            public List<string> Fetched { get; } = new List<string>();
            public Task Get(MelvimexSignHostedViewModel viewModel, DocumentDTO documentDto) { Fetched.Add(documentDto.Uuid); return Task.CompletedTask; }
            public Task Refresh(DocumentViewModel documentViewModel, IAccount account) => Task.CompletedTask;
            public Task<bool> VerifyIfDocumentIsPrepared(DocumentViewModel documentViewModel, IAccount account) => Task.FromResult(false);
        }

        private static async Task<List<string>> Receive(bool signEnabled, params IAttachedFileViewModel[] files)
        {
            var getController = new RecordingGetController();
            var processor = new MessageReceivedProcessor(new SignAttachmentFinder(), new SignAttachmentReader(), getController,
                new Options(new SystemConfiguration { EnableMelvimexSign = signEnabled }));

            await processor.Process(new MelvimexSignHostedViewModel { Message = new Message { AttachedFiles = files } });
            return getController.Fetched;
        }

        private static readonly string SignMimeType = Melvimex.Sign.Properties.SharedPropertyProvider.AttachmentMimeType;

        [Fact]
        public async Task Received_sign_attachment_fetches_each_listed_document()
        {
            var fetched = await Receive(true,
                new AttachedFile("application/pdf", "%PDF"),
                new AttachedFile(SignMimeType, "{\"documents\":[{\"uuid\":\"doc-1\"},{\"uuid\":\"doc-2\"}]}"));

            Assert.Equal(new[] { "doc-1", "doc-2" }, fetched);
        }

        [Fact]
        public async Task Nothing_is_fetched_when_sign_is_disabled_or_no_sign_attachment_is_present()
        {
            Assert.Empty(await Receive(false, new AttachedFile(SignMimeType, "{\"documents\":[{\"uuid\":\"doc-1\"}]}")));
            Assert.Empty(await Receive(true, new AttachedFile("application/json", "{\"documents\":[{\"uuid\":\"doc-1\"}]}")));
        }

        [Fact]
        public void Prepare_page_address_joins_configured_host_and_document()
        {
            var builder = new SignDocumentUriBuilder(new Options(new SystemConfiguration { MelvimexWebApp = "http://localhost:18080/" }));
            var document = new DocumentViewModel { Document = new Document { Uuid = "doc-7" } };

            var uri = builder.BuildPrepareUri(document);

            Assert.Equal("http://localhost:18080/sign/documents/doc-7/prepare", uri.ToString());
        }
    }
}
