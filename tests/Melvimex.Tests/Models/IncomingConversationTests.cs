/*
 * Checks the receiving side of a secure conversation against a real HTTP listener on localhost.
 * Each test fills the Backend's reply table, builds an OwnedConversation for a signed-in
 * PrimaryAccount, and drives RetrieveConversationAsync, GetAllMessagesAsync or a file's
 * SaveAsAsync. It then checks both the parsed state and the request paths the Backend recorded.
 * The constructor replaces the scheduler, websocket and API service in MelvimexCore, but Dispose
 * puts back only the API service, so the class joins the MelvimexCoreGlobals collection, whose
 * tests xUnit does not run in parallel. The download tests put a second listener on a longer
 * prefix of the same port to take over the share's paths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Http.Middleware;
using Melvimex.Core.Http.Service;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Internal;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Tests.Internal;
using Xunit;

namespace Melvimex.Tests.Models
{
    /// <summary>
    /// Part 013's received side: a conversation, its share and access grant fetched from a localhost backend through
    /// the program's own API service and client (as ContainerBuilder registers IApiService).
    /// </summary>
    [Collection(nameof(MelvimexCoreGlobals))]
    public class IncomingConversationTests : IDisposable
    {
        /// <summary>A localhost backend that answers each path with a fixed reply and records the paths asked for.</summary>
        private sealed class Backend : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            /// <summary>
            /// Keys are request paths relative to the base address with any trailing slash trimmed,
            /// e.g. "shares_in/s-1/grant". The dictionary is concurrent because tests write it
            /// while Serve reads it on a pool thread.
            /// </summary>
            public readonly ConcurrentDictionary<string, (HttpStatusCode Status, string Json)> Replies = new ConcurrentDictionary<string, (HttpStatusCode, string)>();
            /// <summary>
            /// Holds "METHOD path" entries in arrival order, e.g. "GET conversations/c-1", which
            /// the tests compare after filtering out file lookups.
            /// </summary>
            public readonly ConcurrentQueue<string> Asked = new ConcurrentQueue<string>();
            public Uri BaseAddress { get; }

            public Backend()
            {
                // The port comes from the shared test helper, so each test instance gets its own
                // listener.
                int port = Melvimex.Tests.Api.LocalBackend.FreePort();
                // HttpListener prefixes must end in '/', and Serve strips this base path from
                // every request URL.
                BaseAddress = new Uri($"http://localhost:{port}/api/");
                _listener.Prefixes.Add(BaseAddress.ToString());
                _listener.Start();
                // Not awaited. Serve keeps accepting until Dispose closes the listener, which
                // makes GetContextAsync throw and the loop return.
                Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // The base path "/api/" is 5 characters, so "/api/shares_in/s-1/grant/"
                    // becomes "shares_in/s-1/grant".
                    var path = context.Request.Url.AbsolutePath.Substring(BaseAddress.AbsolutePath.Length).TrimEnd('/');
                    Asked.Enqueue(context.Request.HttpMethod + " " + path);
                    // Any path without a reply gets 404 with "{}"; the unknown-conversation test
                    // relies on this for c-404.
                    var reply = Replies.TryGetValue(path, out var found) ? found : (HttpStatusCode.NotFound, "{}");
                    var bytes = Encoding.UTF8.GetBytes(reply.Item2);
                    context.Response.StatusCode = (int)reply.Item1;
                    context.Response.ContentType = "application/json";
                    // The length is set before writing so the body is sent with a fixed
                    // Content-Length instead of chunked.
                    context.Response.ContentLength64 = bytes.Length;
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose() => _listener.Close();
        }

        /// <summary>
        /// Every ApiClient it creates shares one HttpClient bound to the backend's base address, so
        /// relative API paths resolve under "/api/".
        /// </summary>
        private sealed class Factory : IApiClientFactory
        {
            private readonly HttpClient _http;
            public Factory(Uri baseAddress) { _http = new HttpClient { BaseAddress = baseAddress }; }
            public object Create() => new ApiClient(_http);
        }

        /// <summary>The conversation as an account's mailbox holds it (UpdateOwner finds the account by its address).</summary>
        private sealed class OwnedConversation : MelvimexIncomingConversation
        {
            public OwnedConversation(string conversationId, IMelvimexAccount account) : base(conversationId) { Account = account; }
        }

        private sealed class Subscriptions : IMelvimexWebSocket
        {
            /// <summary>
            /// Collects every conversation id passed to RegisterForConversationUpdates, in call
            /// order; the messages test expects c-0 before c-1.
            /// </summary>
            public readonly List<string> Conversations = new List<string>();
            public bool HasWebSocket => true;
            public void Initialize() { }
            public void RegisterForConversationUpdates(Melvimex.Accounts.IAccount account, IEnumerable<string> conversationIds, IMelvimexIncomingConversation callback) => Conversations.AddRange(conversationIds);
            public void UnsubscribeAccount(Melvimex.Accounts.IAccount account) { }
        }

        /// <summary>The scheduler as ApplicationConfiguration starts it (Initialize creates the named queues).</summary>
        private static readonly Lazy<ITaskScheduler> Scheduler = new Lazy<ITaskScheduler>(() =>
        {
            // Built once per test process through the Lazy and shared by every test instance, so
            // the queues are initialized only once.
            ITaskScheduler scheduler = new MelvimexTaskScheduler();
            scheduler.Initialize();
            return scheduler;
        });

        private readonly Subscriptions _subscriptions = new Subscriptions();
        private readonly Backend _backend = new Backend();
        /// <summary>
        /// Holds whatever API service was registered before this test, so Dispose can put it back.
        /// </summary>
        private readonly IApiService _previousApi;
        private readonly IMelvimexAccount _account;

        public IncomingConversationTests()
        {
            MelvimexCoreGlobals.Use(new SystemConfiguration());
#pragma warning disable CS0618
            // CS0618 is suppressed because these Set and Get calls are marked obsolete.
            MelvimexCore.Set<ITaskScheduler>(Scheduler.Value);
            _previousApi = MelvimexCore.Get<IApiService>();
            MelvimexCore.Set<IMelvimexWebSocket>(_subscriptions);
            // The real ApiService with an empty middleware manager, talking to the Backend through
            // Factory.
            MelvimexCore.Set<IApiService>(new ApiService(new Factory(_backend.BaseAddress), new HttpMiddlewareManager()));
#pragma warning restore CS0618
            // The address matches participant p-2 in the Conversation JSON, so the account is one
            // of the participants.
            var account = new PrimaryAccount(new EmailAddress("reader@example.localhost"), true, "acc-1", new Token("refresh-1", TimeSpan.FromDays(1)), new UserConfiguration());
            // An access token is stored up front, valid for an hour.
            account.TokenStore.SetAccessToken(new Token("access-1", TimeSpan.FromHours(1)));
            _account = account;
        }

        public void Dispose()
        {
#pragma warning disable CS0618
            // Only the API service is restored; the scheduler and websocket registrations stay for
            // the next test in the collection.
            MelvimexCore.Set(_previousApi);
#pragma warning restore CS0618
            _backend.Dispose();
        }

        /// <summary>
        /// "share" points at s-1, which is the Share's id, and "counters.messages" is 2, which
        /// becomes MessageCounter. With no "specialId" key, BlockForwardReply stays false.
        /// </summary>
        private const string Conversation =
            "{\"id\":\"c-1\",\"subject\":\"Quarterly figures\",\"share\":\"s-1\",\"counters\":{\"messages\":2,\"files\":0,\"unread\":1}," +
            "\"created\":\"2026-01-01T10:00:00+00:00\",\"lastMessage\":\"2026-01-01T11:00:00+00:00\",\"readMarker\":\"2026-01-01T10:00:00+00:00\",\"labels\":[]," +
            "\"participants\":[{\"uuid\":\"p-1\",\"email\":\"sender@example.localhost\",\"fullName\":\"Sam Sender\",\"removable\":false}," +
            "{\"uuid\":\"p-2\",\"email\":\"reader@example.localhost\",\"removable\":false}]}";

        /// <summary>
        /// The share lists two access rights, ar-1 and ar-2. Full access needs a grant that names
        /// both.
        /// </summary>
        private const string Share =
            "{\"id\":\"s-1\",\"conversationId\":\"c-1\",\"revoked\":false,\"allowDevicesToRemember\":false,\"conversationCreatorAccountUuid\":\"acc-0\"," +
            "\"accessRights\":[{\"id\":\"ar-1\",\"accessType\":\"email\"},{\"id\":\"ar-2\",\"accessType\":\"sms\"}]}";

        [Fact]
        public async Task Received_conversation_is_fetched_with_its_share_and_access_grant()
        {
            // Keys must match the trimmed relative paths Serve computes, or the request falls
            // through to 404.
            _backend.Replies["conversations/c-1"] = (HttpStatusCode.OK, Conversation);
            _backend.Replies["shares_in/s-1"] = (HttpStatusCode.OK, Share);
            _backend.Replies["shares_in/s-1/grant"] = (HttpStatusCode.OK, "{\"token\":\"grant-1\",\"accessRights\":[\"ar-1\",\"ar-2\"]}");
            var conversation = new OwnedConversation("c-1", _account);

            Assert.True(await conversation.RetrieveConversationAsync());

            Assert.True(conversation.MetaDataReceived);
            Assert.True(conversation.IsMelvimexConversation);
            Assert.Equal("Quarterly figures", conversation.Subject);
            Assert.Equal(2, conversation.MessageCounter);
            // Participants keep the order they have in the JSON array.
            Assert.Equal(new[] { "sender@example.localhost", "reader@example.localhost" }, conversation.Participants.Select(p => p.Email));
            Assert.False(conversation.BlockForwardReply);
            Assert.Equal("s-1", conversation.ShareId);
            Assert.Equal("grant-1", conversation.Access.AccessGrant);
            Assert.True(conversation.Access.FullAccess);
            // A file's opened-by lookup left running by an earlier test may reach this backend through the shared services.
            Assert.Equal(new[] { "GET conversations/c-1", "GET shares_in/s-1", "GET shares_in/s-1/grant" }, _backend.Asked.Where(a => !a.Contains("/files/")));
        }

        [Fact]
        public async Task Access_is_full_only_when_the_grant_covers_every_access_right_of_the_share()
        {
            // Inserting a "specialId" key just before "share" gives the conversation a special id,
            // which the test expects to set BlockForwardReply.
            _backend.Replies["conversations/c-1"] = (HttpStatusCode.OK, Conversation.Replace("\"share\"", "\"specialId\":\"sp-1\",\"share\""));
            _backend.Replies["shares_in/s-1"] = (HttpStatusCode.OK, Share);
            // The grant covers only ar-1 of the share's two rights, so Challenges reads [true,
            // false] in the share's order.
            _backend.Replies["shares_in/s-1/grant"] = (HttpStatusCode.OK, "{\"token\":\"grant-1\",\"accessRights\":[\"ar-1\"]}");
            var conversation = new OwnedConversation("c-1", _account);

            Assert.True(await conversation.RetrieveConversationAsync());

            Assert.True(conversation.BlockForwardReply);
            Assert.Equal("grant-1", conversation.Access.AccessGrant);
            Assert.False(conversation.Access.FullAccess);
            Assert.Equal(new[] { true, false }, conversation.Access.Challenges.Select(c => c.Completed));

            // After the grant endpoint starts answering 403, Reset fetches the grant again and
            // ends with no grant at all.
            _backend.Replies["shares_in/s-1/grant"] = (HttpStatusCode.Forbidden, "{}");
            await conversation.Access.Reset();
            Assert.Null(conversation.Access.AccessGrant);
            Assert.False(conversation.Access.FullAccess);
        }

        [Fact]
        public async Task Unknown_conversation_is_no_secure_conversation_and_needs_no_further_data()
        {
            // No reply is registered for c-404, so the Backend answers 404. Retrieval still
            // returns true, the conversation is marked as not secure, and no share or grant
            // request follows.
            var conversation = new OwnedConversation("c-404", _account);

            Assert.True(await conversation.RetrieveConversationAsync());

            Assert.False(conversation.IsMelvimexConversation);
            Assert.True(conversation.AllDataReceived);
            Assert.False(conversation.MetaDataReceived);
            Assert.Equal(new[] { "GET conversations/c-404" }, _backend.Asked.Where(a => !a.Contains("/files/")));
        }
    
        /// <summary>
        /// Every file is 10 bytes and downloadable; only the id and name vary.
        /// </summary>
        private static string File(string id, string name) => "{\"id\":\"" + id + "\",\"name\":\"" + name + "\",\"size\":10,\"inline\":false,\"downloadable\":true}";

        /// <summary>
        /// The "quote" member is appended only when a quote is given.
        /// </summary>
        private static string Message(long id, string created, string files, string quote = null) =>
            "{\"id\":" + id + ",\"sender\":\"sender@example.localhost\",\"participant\":{\"email\":\"sender@example.localhost\"},\"contentType\":\"text/plain\",\"body\":\"body " + id + "\"," +
            "\"created\":\"" + created + "\",\"revoked\":false,\"bcc\":false,\"files\":[" + files + "]" + (quote == null ? "" : ",\"quote\":" + quote) + "}";

        /// <summary>
        /// Quoted messages come from another sender, and the revoked flag is the only switch.
        /// </summary>
        private static string Quoted(long id, bool revoked, string files) =>
            "{\"id\":" + id + ",\"sender\":\"other@example.localhost\",\"participant\":{\"email\":\"other@example.localhost\"},\"contentType\":\"text/plain\",\"body\":\"quoted " + id + "\"," +
            "\"created\":\"2025-12-01T10:00:00+00:00\",\"revoked\":" + (revoked ? "true" : "false") + ",\"bcc\":false,\"files\":[" + files + "]}";

        [Fact]
        public async Task Messages_load_in_order_with_their_files_and_revoked_quotes_of_others_lose_their_content()
        {
            _backend.Replies["conversations/c-1"] = (HttpStatusCode.OK, Conversation);
            _backend.Replies["shares_in/s-1"] = (HttpStatusCode.OK, Share);
            _backend.Replies["shares_in/s-1/grant"] = (HttpStatusCode.OK, "{\"token\":\"grant-1\",\"accessRights\":[\"ar-1\",\"ar-2\"]}");
            // The quote comes from conversation c-0 and holds message 10, intact with f-q, and
            // message 11, revoked with f-r.
            var quote = "{\"conversation\":{\"id\":\"c-0\",\"hasAccess\":true},\"messages\":[" + Quoted(10, false, File("f-q", "quoted.pdf")) + "," + Quoted(11, true, File("f-r", "revoked.pdf")) + "]}";
            // The reply lists id 2 before id 1, yet the test expects Messages ordered 1, 2.
            _backend.Replies["conversations/c-1/messages"] = (HttpStatusCode.OK, "{\"items\":[" +
                Message(2, "2026-01-01T11:00:00+00:00", File("f-2", "second.pdf"), quote) + "," +
                Message(1, "2026-01-01T10:30:00+00:00", File("f-1", "first.pdf")) + "],\"events\":[]}");
            var conversation = new OwnedConversation("c-1", _account);
            Assert.True(await conversation.RetrieveConversationAsync());

            Assert.True(await conversation.GetAllMessagesAsync());

            Assert.True(conversation.AllDataReceived);
            Assert.Equal(new long[] { 1, 2 }, conversation.Messages.Select(m => m.Id));
            var quoted = conversation.Messages.Last().Quote.Messages;
            Assert.Equal("quoted 10", quoted.First().Body);
            // The revoked quote from another sender loses its body and its files.
            Assert.Null(quoted.Last().Body);
            Assert.Empty(quoted.Last().Files);
            // Files are keyed by (file id, message id as text). The quoted f-q sits under message
            // 2, which quotes it, and the revoked f-r does not appear.
            Assert.Equal(new[] { ("f-1", "1"), ("f-2", "2"), ("f-q", "2") }, conversation.Files.Keys.OrderBy(k => k.Item1));
            Assert.Equal(new[] { "c-0", "c-1" }, _subscriptions.Conversations);
            // The PATCH is sent in the background, so the test polls up to 50 × 20 ms = 1 s before
            // asserting.
            for (int i = 0; i < 50 && !_backend.Asked.Contains("PATCH conversations/c-1"); i++)
                await Task.Delay(20);
            Assert.Contains("PATCH conversations/c-1", _backend.Asked);
        }

        [Fact]
        public async Task Angle_brackets_written_as_hex_references_stay_text_in_an_html_body()
        {
            _backend.Replies["conversations/c-1"] = (HttpStatusCode.OK, Conversation);
            _backend.Replies["shares_in/s-1"] = (HttpStatusCode.OK, Share);
            _backend.Replies["shares_in/s-1/grant"] = (HttpStatusCode.OK, "{\"token\":\"grant-1\",\"accessRights\":[\"ar-1\",\"ar-2\"]}");
            // &#x3C; and &#x3E; are hexadecimal character references for '<' and '>'. The body
            // therefore shows the text "<b>" without containing a real tag.
            _backend.Replies["conversations/c-1/messages"] = (HttpStatusCode.OK, "{\"items\":[" +
                Message(1, "2026-01-01T10:30:00+00:00", "").Replace("text/plain", "text/html").Replace("\"body 1\"", "\"<p>if a &#x3C;b&#x3E; c</p>\"") + "],\"events\":[]}");
            var conversation = new OwnedConversation("c-1", _account);
            Assert.True(await conversation.RetrieveConversationAsync());

            Assert.True(await conversation.GetAllMessagesAsync());

            var body = conversation.Messages.Single().Body;
            Assert.DoesNotContain("<b>", body);
            // The references are kept as decimal references (&#60; and &#62;) instead of being
            // turned into a tag.
            Assert.Contains("a &#60;b&#62; c", body);
        }

        /// <summary>
        /// Takes the share's requests from the backend (a longer prefix on the same port wins), reading each request's body
        /// so the next request on the connection is parsed whole: the download token request gets a token, a content
        /// request the given answer along with its count, anything else 404.
        /// </summary>
        private HttpListener ShareListener(Action<HttpListenerResponse, int> content)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(new Uri(_backend.BaseAddress, "shares_in/s-1/").ToString());
            listener.Start();
            // Counts content requests only and passes the new value to the callback, so n == 1
            // means the first content request.
            int count = 0;
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    await context.Request.InputStream.CopyToAsync(System.IO.Stream.Null);
                    // The content callback writes, closes or aborts the response itself, so
                    // continue skips the JSON writer below.
                    if (context.Request.Url.AbsolutePath.EndsWith("/download/content"))
                    {
                        content(context.Response, ++count);
                        continue;
                    }
                    // A path ending in "/download" gets a token; any other share path gets 404
                    // with "{}".
                    var token = context.Request.Url.AbsolutePath.EndsWith("/download");
                    var bytes = Encoding.UTF8.GetBytes(token ? "{\"token\":\"eyJa.b.c\"}" : "{}");
                    context.Response.StatusCode = (int)(token ? HttpStatusCode.OK : HttpStatusCode.NotFound);
                    context.Response.ContentType = "application/json";
                    context.Response.ContentLength64 = bytes.Length;
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerResponse response, HttpStatusCode status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = (int)status;
            response.ContentLength64 = bytes.Length;
            // Written synchronously on the listener's loop thread, with the length set first and
            // the response closed afterwards.
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>
        /// A 10-byte file of a received conversation with full access, and a new local path to save it to.
        /// </summary>
        private async Task<(MelvimexIncomingFile, string)> ReceivedTenByteFileAsync()
        {
            _backend.Replies["conversations/c-1"] = (HttpStatusCode.OK, Conversation);
            _backend.Replies["shares_in/s-1"] = (HttpStatusCode.OK, Share);
            _backend.Replies["shares_in/s-1/grant"] = (HttpStatusCode.OK, "{\"token\":\"grant-1\",\"accessRights\":[\"ar-1\",\"ar-2\"]}");
            var conversation = new OwnedConversation("c-1", _account);
            Assert.True(await conversation.RetrieveConversationAsync());
            // File f-1 of message 1. Its size of 10 matches the 10-byte content "0123456789"
            // served later.
            var file = new MelvimexIncomingFile(conversation, new FileInResponse { Id = "f-1", Name = "first.pdf", Size = 10, Downloadable = true }, 1);
            // A random file name in the temp folder, so parallel runs don't share a path.
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            return (file, path);
        }

        [Fact]
        public async Task A_failed_file_download_can_be_started_again_for_the_same_path()
        {
            var (file, path) = await ReceivedTenByteFileAsync();
            int asked = 0;
            // The content is not found at first, so the first download ends short.
            using (ShareListener((response, n) => { asked = n; Answer(response, n == 1 ? HttpStatusCode.NotFound : HttpStatusCode.OK, n == 1 ? "{}" : "0123456789"); }))
            {
                // The first content request gets 404, which leaves an existing but empty file at
                // the path.
                await file.SaveAsAsync(path);
                Assert.Equal(0, new System.IO.FileInfo(path).Length);

                // The same file object and path are used again; this second content request gets
                // the 10 bytes.
                await file.SaveAsAsync(path);

                // Two requests in total means each SaveAsAsync call asked for the content exactly
                // once.
                Assert.Equal(2, asked);
                Assert.Equal("0123456789", System.IO.File.ReadAllText(path));
            }
            System.IO.File.Delete(path);
        }

        [Fact]
        public async Task A_file_download_whose_content_connection_drops_before_the_first_byte_asks_once_and_ends()
        {
            var (file, path) = await ReceivedTenByteFileAsync();
            int asked = 0;
            // The headers promise 10 bytes, then the connection closes.
            using (ShareListener((response, n) => { asked = n; response.ContentLength64 = 10; response.OutputStream.Write(new byte[0], 0, 0); response.Abort(); }))
            {
                // Started without awaiting, so a hang can be detected by the race below.
                var download = file.SaveAsAsync(path);
                // Five seconds is the limit: ended is true only if the download finished before
                // the delay did.
                var ended = await Task.WhenAny(download, Task.Delay(TimeSpan.FromSeconds(5))) == download;
                // Cancelling lets the await below return even when the download hung.
                file.CancelDownload();
                await download;

                Assert.True(ended);
                // One content request shows the dropped connection was not retried.
                Assert.Equal(1, asked);
                Assert.Equal(0, new System.IO.FileInfo(path).Length);
            }
            // Deleted after the listener's using block has stopped it.
            System.IO.File.Delete(path);
        }
}
}
