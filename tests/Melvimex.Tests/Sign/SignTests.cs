/*
 * Tests the Sign side in two groups. MessageReceivedProcessor uses stubbed attachments and a
 * recording get controller, and it fetches each document listed in a Sign-typed attachment only
 * while EnableMelvimexSign is on. SignDocumentUriBuilder joins the configured web app host with a
 * document path. The upload, prepare, decline and delete controllers send real requests to a
 * StandInServer that knows two users. Each user signs in with a password grant, and the token is
 * carried by an IApiService that builds every ApiClient from the client factory and configured
 * addresses. Every controller call is raced against a twenty-second delay so a lost request fails
 * the test instead of hanging it.
 */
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
        /// <summary>
        /// A fixed configuration monitor: every name returns the same value, and OnChange registers
        /// nothing, so no change is ever reported.
        /// </summary>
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
            /// <summary>
            /// Each call returns a new stream over the UTF-8 bytes of the content, so repeated
            /// downloads each read from the start.
            /// </summary>
            public Task<MemoryStream> Download() => Task.FromResult(new MemoryStream(Encoding.UTF8.GetBytes(_content)));
        }

        private sealed class Message : IMessageViewModel
        {
            /// <summary>
            /// Null account and access are enough here because the recording controller never uses
            /// them.
            /// </summary>
            public IAccount Account => null;
            public IAccess Access => null;
            public IEnumerable<IAttachedFileViewModel> AttachedFiles { get; set; }
        }

        private sealed class RecordingGetController : IGetController
        {
            public List<string> Fetched { get; } = new List<string>();
            /// <summary>
            /// Records only the uuid of each document passed to Get, in call order; Refresh and
            /// VerifyIfDocumentIsPrepared do nothing.
            /// </summary>
            public Task Get(MelvimexSignHostedViewModel viewModel, DocumentDTO documentDto) { Fetched.Add(documentDto.Uuid); return Task.CompletedTask; }
            public Task Refresh(DocumentViewModel documentViewModel, IAccount account) => Task.CompletedTask;
            public Task<bool> VerifyIfDocumentIsPrepared(DocumentViewModel documentViewModel, IAccount account) => Task.FromResult(false);
        }

        /// <summary>
        /// Wires the real attachment finder and reader with the recording controller and a
        /// configuration that only sets the Sign switch, then returns the uuids the processor asked
        /// to fetch.
        /// </summary>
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
            // The PDF attachment is passed over; the Sign-typed one lists doc-1 and doc-2, fetched
            // in that order.
            var fetched = await Receive(true,
                new AttachedFile("application/pdf", "%PDF"),
                new AttachedFile(SignMimeType, "{\"documents\":[{\"uuid\":\"doc-1\"},{\"uuid\":\"doc-2\"}]}"));

            Assert.Equal(new[] { "doc-1", "doc-2" }, fetched);
        }

        [Fact]
        public async Task Nothing_is_fetched_when_sign_is_disabled_or_no_sign_attachment_is_present()
        {
            // The switch off stops fetching even though the attachment has the Sign type and lists
            // a document.
            Assert.Empty(await Receive(false, new AttachedFile(SignMimeType, "{\"documents\":[{\"uuid\":\"doc-1\"}]}")));
            // Same content under a plain JSON type: the attachment is chosen by its MIME type, so
            // nothing is fetched.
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

namespace Melvimex.Tests.Sign
{
    using System.Linq;
    using System.Net;
    using System.Net.Http;
        using System.Threading;
    using BackendStandIn;
    using Melvimex.Communication.Api;
    using Melvimex.Communication.Api.Models;
    using Melvimex.Communication.Api.Base;
    using Melvimex.Communication.Sign.Models;
    using Melvimex.Core.Http.Model;
    using Melvimex.Core.Http.Service.Contracts;
    using Melvimex.Http;
    using Melvimex.Sign.Document.Controller;
    using Melvimex.Sign.Document.Factory;
    using Melvimex.Sign.Document.Service;
    using Melvimex.Sign.Document.Service.Contracts;
    using Melvimex.Tests.Core;
    using Microsoft.Extensions.DependencyInjection;
    using LoginParameter = Melvimex.Communication.Api.Resources.Authentication.Login.PostRequestParameter;
    using SignFile = Melvimex.Sign.Document.Model.File;

    /// <summary>
    /// Sign document services (part 005) through their controllers against the backend stand-in, which
    /// serves the Sign API under /sign/. The Sign resources exist only on an ApiClient built from the
    /// client factory and the configured SignApi address (an ApiClient made from a bare HttpClient has
    /// no Sign, so such requests never reach a listener).
    /// </summary>
    public class SignDocumentControllerTests : IDisposable
    {
        private readonly StandInServer _server;
        private readonly IServiceProvider _services;

        public SignDocumentControllerTests()
        {
            var port = Melvimex.Tests.Api.LocalBackend.FreePort();
            var options = new StandInOptions { Port = port };
            // The users and passwords the server accepts at sign-in.
            options.Users["alice@example.com"] = "secret";
            options.Users["bob@example.com"] = "bob-secret";
            _server = new StandInServer(options);
            _server.Start();
            // AddHttpClient registers the IHttpClientFactory that UserApiService's ApiClient
            // needs; Configure supplies the api and sign addresses from the server's base URL.
            _services = new ServiceCollection()
                .AddHttpClient()
                .Configure<SystemConfiguration>(c => { c.MelvimexApi = _server.BaseUrl + "api/"; c.SignApi = _server.BaseUrl + "sign/"; })
                .BuildServiceProvider();
        }

        public void Dispose() => _server.Dispose();

        /// <summary>Sends every request as one signed-in user, whatever account the caller names.</summary>
        private sealed class UserApiService : IApiService
        {
            private readonly IServiceProvider _services;
            private readonly string _accessToken;

            public UserApiService(IServiceProvider services, string accessToken) { _services = services; _accessToken = accessToken; }

            /// <summary>
            /// A new ApiClient for every request, built from the factory and configuration so it
            /// carries the Sign resources, with the user's token set.
            /// </summary>
            private ApiClient Client() => new ApiClient(_services.GetRequiredService<IHttpClientFactory>(), _services.GetRequiredService<IOptionsMonitor<SystemConfiguration>>()) { OAuthAccessToken = _accessToken };

            public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction) where T : Response => requestAction(Client());
            /// <summary>
            /// Runs the claim's request action and wraps the response in a RequestResult.
            /// </summary>
            public async Task<RequestResult<T>> Request<T>(RequestClaim<T> requestClaim) where T : Response => new RequestResult<T>(await Request(requestClaim.RequestAction));
            public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner) where T : Response => requestAction(Client());
            /// <summary>
            /// Like the overload above, this ignores the token owner or token it is given and
            /// always sends this user's token.
            /// </summary>
            public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, Token accessToken) where T : Response => requestAction(Client());
            public void Disable() { }
        }

        private sealed class FixedGrant : IDownloadGrantTokenRetrievalService
        {
            /// <summary>
            /// Always the same grant token, whatever access or account is passed.
            /// </summary>
            public Task<string> RetrieveDownloadGrantToken(IAccess access, IAccount account) => Task.FromResult("grant");
        }

        private sealed class Message : IMessageViewModel
        {
            public IAccount Account => null;
            public IAccess Access => null;
            /// <summary>
            /// An empty list rather than null, so code reading the attachments finds none.
            /// </summary>
            public IEnumerable<IAttachedFileViewModel> AttachedFiles => Enumerable.Empty<IAttachedFileViewModel>();
        }

        private async Task<IApiService> As(string user, string password)
        {
            // Sign-in needs only the api address, so a bare ApiClient over an HttpClient is enough
            // here.
            var client = new ApiClient(new HttpClient { BaseAddress = new Uri(_server.BaseUrl + "api/") });
            var login = await client.Authentication.Login.Post(new LoginParameter { GrantType = EGrantType.Password, Username = user, Password = password, ClientId = "outlook" });
            // On refusal, the server's reason phrase becomes the failure message.
            Assert.True(login.IsOK, login.ReasonPhrase);
            return new UserApiService(_services, login.ContentOK.AccessToken);
        }

        /// <summary>
        /// The name is always contract.pdf, so only the content differs between the accepted and
        /// refused uploads.
        /// </summary>
        private static SignFile File(string content) => new SignFile(new MemoryStream(Encoding.ASCII.GetBytes(content)), "contract.pdf");

        private static async Task Within(Task work)
        {
            // The stand-in answers at once; a request that never reaches it must fail the test, not hang it.
            Assert.Same(work, await Task.WhenAny(work, Task.Delay(TimeSpan.FromSeconds(20))));
            // Awaiting again rethrows any exception the work ended with, which WhenAny alone would
            // not.
            await work;
        }

        private async Task<DocumentViewModel> Upload(IApiService alice, string content)
        {
            var document = new DocumentViewModel();
            // The controller fills the passed view model, so it is returned after the call.
            await Within(new UploadController(new DocumentUploadService(alice, new DocumentFactory()), new TestLogger()).Upload(File(content), document, null));
            return document;
        }

        [Fact]
        public async Task Upload_prepare_decline_and_delete_go_through_the_sign_api()
        {
            var alice = await As("alice@example.com", "secret");
            var document = await Upload(alice, "%PDF-1.4 test");
            // On failure the upload error text becomes the assertion message.
            Assert.False(document.File.HasUploadFailed, document.File.UploadError);
            Assert.True(document.File.IsFileReady);
            Assert.False(string.IsNullOrEmpty(document.Document.Uuid));

            // A single signer, first in signing order, is needed before the document can be
            // prepared.
            document.Recipients.Add(new RecipientViewModel { Email = "bob@example.com", Type = RecipientType.Signer, SigningOrder = 1 });
            await Within(new PrepareController(new DocumentPreparationService(alice), new TestLogger()).Prepare(document, null));
            Assert.Equal(EDocumentStatus.Prepared, document.Document.DocumentStatus);

            var bob = await As("bob@example.com", "bob-secret");
            // The second user's view shares the same Document object, so the decline acts on the
            // prepared document.
            var received = new DocumentViewModel { Document = document.Document };
            // IsCurrentUser marks which recipient the decline is for.
            received.Recipients.Add(new RecipientViewModel { Email = "bob@example.com", Type = RecipientType.Signer, IsCurrentUser = true });
            await Within(new DeclineController(new DocumentDeclineService(bob), new FixedGrant(), new TestLogger()).Decline(received, new Message()));
            Assert.True(received.Recipients.Single().HasDeclined);

            await Within(new DeleteController(new DocumentRemovalService(alice), new TestLogger()).Delete(document.Document, null));
            // After deletion the server no longer holds the document under its uuid.
            Assert.False(_server.Documents.ContainsKey(document.Document.Uuid));
        }

        [Fact]
        public async Task Refused_upload_marks_the_file_failed_with_the_server_message()
        {
            var document = await Upload(await As("alice@example.com", "secret"), "not a pdf");

            // A refused upload leaves no Document on the view model.
            Assert.Null(document.Document);
            Assert.True(document.File.HasUploadFailed);
            Assert.False(document.File.IsFileReady);
            // The error text shown is the one the server sent back.
            Assert.Equal("only PDF documents can be signed", document.File.UploadError);
        }
    }
}
