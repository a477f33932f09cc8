/*
 * Checks that draft validation turns the server's verdict on a draft into business-rule actions,
 * reaching the API through the API service and client factory. The constructor starts a
 * StandInServer and points a shared configuration at it. It then registers the scheduler, options,
 * domain rules, API service, retry manager and documents provider in the process-wide MelvimexCore
 * registry. SignIn logs alice in and registers an account manager that holds her tokens. Dispose
 * removes some of these registrations again, and the class joins the MelvimexCoreGlobals
 * collection because the registry is shared.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using BackendStandIn;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Configuration;
using Melvimex.Core.Http.Middleware;
using Melvimex.Core.Http.Service;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Internal;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Mail;
using Melvimex.Messages;
using Melvimex.Rules;
using Melvimex.Tests.Internal;
using Melvimex.Tests.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using Xunit;
using LoginParameter = Melvimex.Communication.Api.Resources.Authentication.Login.PostRequestParameter;

namespace Melvimex.Tests.Backend
{
#pragma warning disable CS0618
	/// <summary>
	/// The add-in's check of a draft (part 013's message validation, job 3) against the backend stand-in: the account signed
	/// in there, the API reached through the add-in's API service and client factory as its container builds them.
	/// </summary>
	[Collection(nameof(MelvimexCoreGlobals))]
	public class DraftValidationTests : IDisposable, IClassFixture<DraftTaskScheduler>
	{
		private readonly StandInServer _server;
		private readonly SystemConfiguration _configuration = new SystemConfiguration();

		/// <summary>
		/// The scheduler comes from a class fixture, so one DraftTaskScheduler serves every test in
		/// the class.
		/// </summary>
		public DraftValidationTests(DraftTaskScheduler scheduler)
		{
			var options = new StandInOptions { Port = Melvimex.Tests.Api.LocalBackend.FreePort() };
			options.Users["alice@example.com"] = "secret";
			_server = new StandInServer(options);
			_server.Start();
			_configuration.MelvimexApi = _server.BaseUrl + "api/";
			_configuration.SignApi = _server.BaseUrl + "sign/";
			// Installed before the rules and the service collection below, which both take
			// IOptionsMonitor<SystemConfiguration> from MelvimexCore.Get.
			MelvimexCoreGlobals.Use(_configuration);
			MelvimexCore.Set<ITaskScheduler>(scheduler.Scheduler);
			MelvimexCore.Set<IOptions<SystemConfiguration>>(Microsoft.Extensions.Options.Options.Create(_configuration));
			MelvimexCore.Set<IHighlyConfidentialDomainsRules>(new HighlyConfidentialDomainsRules(MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>()));
			// The service collection gets the same options monitor from MelvimexCore, so the
			// client factory sees this configuration.
			var services = new ServiceCollection().AddHttpClient().AddSingleton(MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>()).AddCommunicationServices().BuildServiceProvider();
			MelvimexCore.Set<IApiService>(new ApiService(new MelvimexApiFactory(services), new HttpMiddlewareManager()));
			MelvimexCore.Set<Melvimex.OfficePlugin.Legacy.IRetryManager>(new Melvimex.Internal.Utils.RetryManager());
			var sessions = new Melvimex.Sign.Session.Provider.SignSessionProvider(new Melvimex.Sign.Session.Manager.SignSessionManager(null));
			MelvimexCore.Set<Melvimex.Core.Message.Provider.Contracts.IMelvimexNestDocumentsProvider>(new Melvimex.Sign.Document.Provider.MelvimexNestDocumentsProvider(sessions, null));
		}

		/// <summary>
		/// Removes the API service, account manager, options and rules; the scheduler, retry
		/// manager and documents provider stay registered.
		/// </summary>
		public void Dispose()
		{
			MelvimexCore.Remove<IApiService>();
			MelvimexCore.Remove<IAccountManager>();
			MelvimexCore.Remove<IOptions<SystemConfiguration>>();
			MelvimexCore.Remove<IHighlyConfidentialDomainsRules>();
			_server.Dispose();
		}

		/// <summary>Alice signed in at the stand-in, her account found by the add-in's account manager.</summary>
		private void SignIn()
		{
			// A plain HttpClient on the configured API address performs the login, outside the API
			// service registered above.
			var client = new ApiClient(new HttpClient { BaseAddress = new Uri(_configuration.MelvimexApi) });
			// .Result blocks until the login call completes.
			var login = client.Authentication.Login.Post(new LoginParameter { GrantType = EGrantType.Password, Username = "alice@example.com", Password = "secret" }).Result.ContentOK;
			// The account is built with alice's address, the account id from the login, and the
			// refresh token with a one-day TimeSpan.
			var account = new PrimaryAccount(new EmailAddress("alice@example.com"), true, login.AccountId, new Melvimex.Http.Token(login.RefreshToken, TimeSpan.FromDays(1)), new Melvimex.Configuration.UserConfiguration.UserConfiguration());
			account.TokenStore.SetAccessToken(new Melvimex.Http.Token(login.AccessToken, TimeSpan.FromHours(1)));
			var store = new AccountStore(NullLogger<AccountStore>.Instance);
			store.Add(account);
			// The account manager is given the repository and store holding alice's account; the
			// other dependencies are null.
			MelvimexCore.Set<IAccountManager>(new AccountManager(new AccountRepository(store), null, store, null, null, null, null, null, NullLogger<AccountManager>.Instance));
		}

		[Fact]
		public void The_backends_violations_of_a_draft_become_its_business_rule_actions()
		{
			SignIn();
			// The draft gets a new random message id and is cast to the interface that exposes its
			// recipients and validation.
			var draft = (IMelvimexMessageOutlookEmail)new LegacyMelvimexMessageFactory().CreateDraft(new MelvimexMessageId(Guid.NewGuid()));
			try
			{
				// Sets alice, the account signed in above, as the draft's address.
				draft.SetEmailAddress(new EmailAddress("alice@example.com"));

				// No recipients: a show-stopper, so the draft is not valid.
				Assert.True(draft.Validation.RevalidateEnvelopeAsync(CancellationToken.None).Wait(TimeSpan.FromSeconds(30)));
				Assert.True(draft.Validations.Actions["recipients:none"].Blocking);
				Assert.False(draft.Validation.IsValidatedAsCorrectMessageContent);

				// A recipient outside example.com: a suggestion naming that recipient; the draft is valid.
				draft.Recipients.AddRecipient(new EmailAddress("carol@elsewhere.example"), false);
				Assert.True(draft.Validation.RevalidateEnvelopeAsync(CancellationToken.None).Wait(TimeSpan.FromSeconds(30)));
				// The earlier "recipients:none" action is still listed, now marked as handled
				// because a recipient exists.
				Assert.True(draft.Validations.Actions["recipients:none"].Handled);
				var external = draft.Validations.Actions["recipients:external"];
				Assert.Equal(ActionType.Information, external.ActionType);
				Assert.False(external.Blocking);
				// ForItems names the recipients that raised the action; here it is carol alone.
				Assert.Equal("carol@elsewhere.example", external.ForItems.OfType<IMelvimexRecipient>().Single().Contact.EmailAddress.Canonical);
				Assert.True(draft.Validation.IsValidatedAsCorrectMessageContent);
			}
			finally
			{
				// Runs even when an assertion fails, waiting at most five seconds for the draft to
				// close.
				draft.Close().Wait(TimeSpan.FromSeconds(5));
			}
		}
	}
}
