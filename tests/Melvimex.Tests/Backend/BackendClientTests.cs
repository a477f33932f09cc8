/*
 * Drives the API clients and the sync worker against an in-process StandInServer on a free
 * loopback port, with two password users and one SCIM API key. The tests cover sign-in and
 * sign-out with a session token, and sending a draft with an uploaded file. They also cover
 * reading that file back as the recipient through grant and download tokens, and a sign card
 * listing a prepared document's signer. The last test runs a sync three times from a generated
 * workbook, creating, renaming, disabling and then deleting users. The constructor starts the
 * server for each test, and Dispose stops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using BackendStandIn;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Sign.Models;
using Melvimex.Configuration;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Comparer;
using Melvimex.Synctool.Worker.Loggers;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Source;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using NPOI.XSSF.UserModel;
using Xunit;
using LoginParameter = Melvimex.Communication.Api.Resources.Authentication.Login.PostRequestParameter;
using NewFileParameter = Melvimex.Communication.Api.Resources.FilesOut.PostRequestParameter;
using FileContentParameter = Melvimex.Communication.Api.Resources.FilesOut.FileByUuid.Content.PostRequestParameter;
using FinalizeParameter = Melvimex.Communication.Api.Resources.Drafts.Finalize.PostRequestParameter;
using DownloadParameter = Melvimex.Communication.Api.Resources.SharesIn.InShareUuid.Download.PostRequestParameter;
using SignDocumentParameter = Melvimex.Communication.Sign.Resources.Document.PostRequestParameter;
using PrepareParameter = Melvimex.Communication.Sign.Resources.Document.Id.Prepare.PostRequestParameter;
using CardParameter = Melvimex.Communication.Sign.Resources.Card.PostRequestParameter;

namespace Melvimex.Tests.Backend
{
	/// <summary>
	/// The programs' own API clients (017's resources, the Synctool worker) against the backend stand-in,
	/// started in-process on a free loopback port.
	/// </summary>
	public class BackendClientTests : IDisposable
	{
		private readonly StandInServer _server;
		private readonly HttpClient _http;

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets a server started fresh
		/// with these accounts and this key.
		/// </summary>
		public BackendClientTests()
		{
			var port = Melvimex.Tests.Api.LocalBackend.FreePort();
			var options = new StandInOptions { Port = port };
			options.Users["alice@example.com"] = "secret";
			options.Users["bob@example.com"] = "bob-secret";
			options.ApiKeys.Add("scim-key");
			_server = new StandInServer(options);
			_server.Start();
			// The base address ends in api/, so relative resource paths resolve under it.
			_http = new HttpClient { BaseAddress = new Uri(_server.BaseUrl + "api/") };
		}

		public void Dispose()
		{
			_http.Dispose();
			_server.Dispose();
		}

		/// <summary>
		/// The access token is set on the client, so each signed-in user gets a client of its own;
		/// only the base address is copied from _http.
		/// </summary>
		private async Task<ApiClient> SignIn(string user, string password)
		{
			var client = new ApiClient(new HttpClient { BaseAddress = _http.BaseAddress });
			var login = await client.Authentication.Login.Post(new LoginParameter { GrantType = EGrantType.Password, Username = user, Password = password, ClientId = "outlook" });
			Assert.True(login.IsOK, login.ReasonPhrase);
			client.OAuthAccessToken = login.ContentOK.AccessToken;
			return client;
		}

		[Fact]
		public async Task SignInGivesATokenThatLaterCallsCarryUntilSignOut()
		{
			var client = new ApiClient(_http);
			// A wrong password is refused with 401 on the same client before the correct one is
			// tried.
			var refused = await client.Authentication.Login.Post(new LoginParameter { GrantType = EGrantType.Password, Username = "alice@example.com", Password = "wrong", ClientId = "outlook" });
			Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);

			var login = await client.Authentication.Login.Post(new LoginParameter { GrantType = EGrantType.Password, Username = "alice@example.com", Password = "secret", ClientId = "outlook" });
			Assert.True(login.ContentOK.Validate());
			// Calls after this carry the token, so Sessions.Current returns the session that the
			// login named.
			client.OAuthAccessToken = login.ContentOK.AccessToken;
			var current = await client.Sessions.Current.Get();
			Assert.Equal(login.ContentOK.SessionId, current.ContentOK.Id);

			// Deleting the login ends the session, and the same token then gets 401 with no
			// ContentOK.
			Assert.Equal(HttpStatusCode.NoContent, (await client.Authentication.Login.Delete()).StatusCode);
			var after = await client.Sessions.Current.Get();
			Assert.Equal(HttpStatusCode.Unauthorized, after.StatusCode);
			Assert.Null(after.ContentOK);
		}

		[Fact]
		public async Task SentDraftWithAFileReachesTheRecipient()
		{
			var alice = await SignIn("alice@example.com", "secret");
			var bytes = Encoding.UTF8.GetBytes("the minutes");
			// Sending a file takes three steps: reserve a file by name, type and size; upload its
			// bytes to the returned id; then name that id in the draft.
			var slot = await alice.FilesOut.Post(new NewFileParameter { Name = "minutes.txt", FileType = "text/plain", Size = bytes.Length });
			var fileId = slot.ContentOK.Id;
			var upload = await alice.FilesOut.FileByUuid.Content.Post(fileId, new FileContentParameter { DataStream = new MemoryStream(bytes), ContentLength = bytes.Length });
			Assert.True(upload.IsOK);
			var sent = await alice.Drafts.Finalize.Post(new FinalizeParameter
			{
				Draft = new DraftRequest
				{
					Subject = "Minutes", Body = "<p>See the file</p>", ContentType = "text/html", CreatorType = EDraftCreatorType.Plugin,
					Files = new[] { fileId }, Recipients = new[] { new Recipient { Email = "bob@example.com" } },
				},
			});
			// The finalized draft returns the conversation in which bob looks for the message.
			var conversationId = sent.ContentOK.Conversation;

			var bob = await SignIn("bob@example.com", "bob-secret");
			var messages = await bob.Conversations.ConversationByUuid.Messages.Get(conversationId, null, null, null, null, null);
			var message = Assert.Single(messages.ContentOK.Items);
			Assert.Equal("<p>See the file</p>", message.Body);
			Assert.Equal("alice@example.com", message.Sender);
			Assert.Single(message.Files);

			// Reading the file needs three things in order: the conversation's share, an access
			// grant for that share, and a download token obtained with the grant's token.
			var share = (await bob.Conversations.ConversationByUuid.Get(conversationId)).ContentOK.Share;
			var grant = await bob.SharesIn.InShareUuid.Grant.Get(share, null);
			var download = await bob.SharesIn.InShareUuid.Download.Post(share, new DownloadParameter { Token = grant.ContentOK.Token });
			Assert.True(download.ContentOK.Validate());
			var content = await bob.SharesIn.InShareUuid.FilesFileUuid.Download.Content.Get(share, fileId, download.ContentOK.Token, null);
			Assert.Equal(bytes, await content.RawContent.ReadAsByteArrayAsync());

			// Without the access grant there is no download token, and without a download token no content.
			Assert.Equal(HttpStatusCode.Unauthorized, (await bob.SharesIn.InShareUuid.Download.Post(share, new DownloadParameter { Token = "eyJa.eyJb.forged" })).StatusCode);
			// The content request with a token never issued above is refused as well, for the same
			// share and file that downloaded fine.
			Assert.Equal(HttpStatusCode.Unauthorized, (await bob.SharesIn.InShareUuid.FilesFileUuid.Download.Content.Get(share, fileId, "eyJa.eyJb.forged", null)).StatusCode);
		}

		[Fact]
		public async Task SignCardListsTheNamedDocumentsWithTheirSigners()
		{
			// This client is built from IHttpClientFactory and configuration as a container would
			// build it, with separate addresses for the API and for signing.
			var services = new ServiceCollection()
				.AddHttpClient()
				.Configure<SystemConfiguration>(c => { c.MelvimexApi = _server.BaseUrl + "api/"; c.SignApi = _server.BaseUrl + "sign/"; })
				.BuildServiceProvider();
			var alice = new ApiClient(services.GetRequiredService<IHttpClientFactory>(), services.GetRequiredService<IOptionsMonitor<SystemConfiguration>>());
			// The token comes from a separately signed-in client and is copied onto this one.
			alice.OAuthAccessToken = (await SignIn("alice@example.com", "secret")).OAuthAccessToken;
			// The document is just a PDF header and end marker, which the upload below accepts.
			var pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n");
			var uploaded = await alice.Sign.Document.Post(new SignDocumentParameter { ContentStream = new MemoryStream(pdf), ContentName = "offer.pdf" });
			var uuid = uploaded.ContentOK.Document.Uuid;
			// Preparing names bob as signer, which the card then shows as "(prepared)" with bob's
			// role and state.
			Assert.True((await alice.Sign.Document.Id.Prepare.Post(uuid, new PrepareParameter { Signers = new[] { "bob@example.com" } })).IsOK);

			var card = await alice.Sign.Card.Post(new CardParameter { CardDocumentInfos = new List<CardDocumentInfo> { new CardDocumentInfo { Uuid = uuid, Filename = "offer.pdf" } } });
			var html = await card.RawContent.ReadAsStringAsync();
			Assert.True(card.IsOK, html);
			Assert.Contains("offer.pdf", html);
			Assert.Contains("(prepared)", html);
			Assert.Contains("bob@example.com: SIGNER TO_SIGN", html);

			// A random UUID names no uploaded document, so the card request is refused with 404.
			var unknown = await alice.Sign.Card.Post(new CardParameter { CardDocumentInfos = new List<CardDocumentInfo> { new CardDocumentInfo { Uuid = Guid.NewGuid().ToString(), Filename = "other.pdf" } } });
			Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);
		}

		[Fact]
		public async Task SynctoolCreatesUpdatesDisablesAndDeletesThroughScim()
		{
			// The profile and the workbook both live in this directory, which finally deletes.
			var dir = Path.Combine(Path.GetTempPath(), "backend-sync-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				var logger = new DebugLogger(ESyncLogLevel.Error);
				var worker = new SyncWorker();
				worker.Initialize(logger, null, new ApplicationSettings { IgnoreVersionChecker = true });
				var settings = worker.CreateNewSettings(Path.Combine(dir, "profile.xml"));
				settings.ApiSettings.ApiURI = _server.BaseUrl + "api/";
				settings.ApiSettings.ApiKey = "scim-key";
				var update = settings.UpdateSettings;
				// Every add, update, disable and delete flag for users, and every add, update and
				// disable flag for groups, is on, so each run acts on all the changes it finds.
				update.AddUsers = update.UpdateUsers = update.DisableUsers = update.DeleteDisabledUsers = true;
				update.AddGroups = update.UpdateGroups = update.DisableGroups = true;
				((SafetyOverrides)settings.SafetyOverrides).Features.Add(ESafetyFeatures.DeleteUsers);
				var source = SourceSettings.Create(EMelvimexLocalSyncSettingsType.Excel);
				source.ExcelSyncSettings.ExcelFilePath = Path.Combine(dir, "people.xlsx");
				settings.Sources.Add(source);

				// Each call rewrites the workbook, runs every phase with a fresh progress object,
				// and fails with the logged messages on any fatal error. It returns a second
				// process that has only loaded the target, so the checks see what the server holds
				// after the run.
				async Task<WorkerProcess> Sync(string aliceName, bool withCarol)
				{
					// Values follow the header order in WriteWorkbook: email, full name, account
					// key, an empty mobile phone, and the active flag.
					var users = new[] { new[] { "alice@example.com", aliceName, "k1", "", "yes" }, new[] { "carol@example.com", "Carol", "k2", "", "yes" } };
					// Without carol only alice's row is written; the Team group has alice as its
					// only member in every run.
					WriteWorkbook(source.ExcelSyncSettings.ExcelFilePath, withCarol ? users : users.Take(1).ToArray(), "Team", "team@example.com", "alice@example.com");
					var progress = new SyncProgress(logger, null);
					await worker.CreateProcess(settings).RunAll(progress);
					Assert.False(progress.HasFatalError, string.Join("\n", progress.ErrorLog.Select(e => e.Message + " " + e.Details)));
					// What the worker reads back from the stand-in in a new run, found with its own filter.
					var check = worker.CreateProcess(settings);
					await check.LoadTarget(new SyncProgress(logger, null));
					return check;
				}

				// First run: both users are created and carol is active; Team is created with
				// alice as its single member.
				var first = await Sync("Alice", true);
				Assert.True(first.Target.Users.Single(u => u.Filter("carol")).IsActive);
				var team = first.Target.Groups.Single(g => g.Filter("team@example.com"));
				Assert.Equal("Team", team.Name);
				Assert.Equal("alice@example.com", team.Members.Single().PrimaryEmailAddress.Canonical);

				// Second run: alice's name changes, and carol, now missing from the sheet, stays
				// on the server but inactive.
				var second = await Sync("Alice New", false);
				Assert.Equal("Alice New", second.Target.Users.Single(u => u.Filter("alice")).Name);
				Assert.False(second.Target.Users.Single(u => u.Filter("carol")).IsActive);

				// Third run: carol, already disabled and still missing, is deleted, leaving only
				// alice.
				var third = await Sync("Alice New", false);
				Assert.DoesNotContain(third.Target.Users, u => u.Filter("carol"));
				Assert.Single(third.Target.Users);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		private static void WriteWorkbook(string path, string[][] users, string groupName, string groupEmail, string members)
		{
			// The sheet names and header texts are what the Excel source reads; data rows follow
			// directly after each header.
			var workbook = new XSSFWorkbook();
			AddSheet(workbook, "Users", new[] { "E-mail", "Full name", "MelvimexAccountKey", "Mobile phone", "Is active" }, users);
			AddSheet(workbook, "Groups", new[] { "GroupName", "GroupEmailAddress", "GroupMembers" }, new[] { new[] { groupName, groupEmail, members } });
			using (var file = File.Create(path))
				workbook.Write(file, false);
		}

		private static void AddSheet(XSSFWorkbook workbook, string name, string[] header, string[][] rows)
		{
			var sheet = workbook.CreateSheet(name);
			// The header becomes row 0 and the data follows it, so the first user lands in row 1.
			var all = new[] { header }.Concat(rows).ToArray();
			for (var r = 0; r < all.Length; r++)
			{
				var row = sheet.CreateRow(r);
				for (var c = 0; c < all[r].Length; c++)
					row.CreateCell(c).SetCellValue(all[r][c]);
			}
		}
	}
}
