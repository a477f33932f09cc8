/*
 * Drives LoginStateManager.Next over PrimaryAccount states and uses the recorded call list to
 * check which dialogs appear, in what order, and whether the step reports a sign-in. The UI proxy
 * turns each IUIController call into a string in Calls and serves dialogs whose results the test
 * sets. The API fake turns every request, including web pages opened through WebappLauncher, into
 * a line in Requests, and the logger keeps the exceptions it receives. The constructor places the
 * fake API and a launcher over it in MelvimexCore before building the manager. Dispose removes
 * them again, together with the SignInService that one test registers. A manager remembers the
 * dialog it showed, so several tests build a new one per case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Account.Model.Contracts;
using Melvimex.Core.Http.Model;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Http;
using Melvimex.Internal;
using Melvimex.Internal.Account.Manager;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Webapp;
using Melvimex.Internal.Account.Service;
using Melvimex.Mail;
using Microsoft.Extensions.Logging.Abstractions;
using Melvimex.Tests.Internal;
using Xunit;

namespace Melvimex.Tests.Account
{
#pragma warning disable CS0618
	/// <summary>
	/// Job 2's sign-in steps (013 LoginStateManager.Next): the dialog stage each LoginState of an account leads to, for a
	/// step the user started and for an automatic one. Built as ContainerBuilder builds it (the UI controller, the logger
	/// facade; the web-app launcher over the API service in MelvimexCore). The dialogs (WPF) are played by a recording UI
	/// controller; the API service records the requests the steps send and answers each with 400.
	/// </summary>
	[Collection(nameof(MelvimexCoreGlobals))]
	public class LoginStateManagerTests : IDisposable
	{
		/// <summary>
		/// Records its closing with its stage. A test may set DialogResult later to stand for a
		/// user who answered in the meantime.
		/// </summary>
		private sealed class Dialog : ILoginDialog
		{
			private readonly RecordingUi _ui;
			public readonly LoginInteractionStage Stage;
			public Dialog(RecordingUi ui, LoginInteractionStage stage, bool? result) { _ui = ui; Stage = stage; DialogResult = result; }
			public bool? DialogResult { get; set; }
			public void Close() => _ui.Calls.Add("Close:" + Stage);
			/// <summary>
			/// Switching stage in place throws, so a step that tries it fails the test.
			/// </summary>
			public Task SwitchLoginState(IAccount account, LoginInteractionStage accountLoginStage) => throw new NotSupportedException();
		}

		/// <summary>
		/// Plays the add-in's dialogs (WPF, which can't run here): records each dialog shown, runs UI-thread work at once,
		/// and answers a login dialog with <see cref="Answer"/> and the SAML dialogs with the codes set. A proxy, because
		/// the interface names WPF types this test assembly doesn't reference.
		/// </summary>
		private sealed class RecordingUi : System.Runtime.Remoting.Proxies.RealProxy
		{
			public readonly List<string> Calls = new List<string>();
			public bool? Answer;
			public string SamlCode;
			public Exception Failure;
			public Dialog Last;

			public RecordingUi() : base(typeof(IUIController)) { }

			public IUIController Controller => (IUIController)GetTransparentProxy();

			/// <summary>
			/// Every call on the transparent proxy lands here. The method name picks the behaviour,
			/// and the returned message carries the result back as the call's return value.
			/// </summary>
			public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage message)
			{
				var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)message;
				var method = (System.Reflection.MethodInfo)call.MethodBase;
				object result = null;
				switch (method.Name)
				{
					case nameof(IUIController.RunOnUIThread):
						// UI-thread work runs at once on the caller's thread, and its return value
						// goes back to the caller.
						result = ((Delegate)call.InArgs[0]).DynamicInvoke();
						break;
					case nameof(IUIController.ShowLoginDialog):
						// With Failure set, the message carries the exception, so the caller's
						// ShowLoginDialog throws it and nothing is recorded.
						if (Failure != null)
						{
							return new System.Runtime.Remoting.Messaging.ReturnMessage(Failure, call);
						}
						// The stage is the second argument of ShowLoginDialog.
						var stage = (LoginInteractionStage)call.InArgs[1];
						Calls.Add("Show:" + stage);
						// The Checking dialog gets a null result and every other stage gets
						// Answer; for example, Answer false on the MFACode stage gives a dialog
						// whose DialogResult is false. Last keeps the dialog for the test.
						result = Last = new Dialog(this, stage, stage == LoginInteractionStage.Checking ? null : Answer);
						break;
					case nameof(IUIController.ShowSamlDialog):
						Calls.Add("Saml");
						// SamlCode is null unless a test sets it, so the SAML dialog then yields
						// no code.
						result = Task.FromResult(SamlCode);
						break;
					case nameof(IUIController.ShowSamlPasswordDialog):
						Calls.Add("SamlPassword");
						// The mailbox password dialog always answers null.
						result = Task.FromResult<string>(null);
						break;
					default:
						Calls.Add(method.Name);
						// Other calls are recorded by name. Value-type returns get their default,
						// so a bool result is false; void and reference-type returns are null.
						if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
						{
							result = Activator.CreateInstance(method.ReturnType);
						}
						break;
				}
				// No out arguments (null, 0), and the call context is passed back from the call.
				return new System.Runtime.Remoting.Messaging.ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		/// <summary>Sends each request through a real API client to a handler that records its address and answers 400.</summary>
		private sealed class RecordingApi : HttpMessageHandler, IApiService
		{
			private readonly HttpClient _http;
			public readonly List<string> Requests = new List<string>();
			public readonly Queue<HttpStatusCode> Answers = new Queue<HttpStatusCode>();

			/// <summary>
			/// The fake is its own HttpClient handler, so every request an ApiClient sends lands in
			/// SendAsync without touching the network.
			/// </summary>
			public RecordingApi() { _http = new HttpClient(this) { BaseAddress = new Uri("http://api.localhost/") }; }

			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				// Path and query are unescaped so that assertions can match plain text such as
				// settings/security. The lock covers requests recorded while Seen reads.
				lock (Requests) Requests.Add(request.Method + " " + Uri.UnescapeDataString(request.RequestUri.PathAndQuery));
				// Queued statuses are used first, one per request, and then 400; the body is
				// always an empty JSON object.
				var status = Answers.Count > 0 ? Answers.Dequeue() : HttpStatusCode.BadRequest;
				return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent("{}") });
			}

			public string[] Seen(int count)
			{
				// Waits up to five seconds for at least count requests, then returns whatever
				// arrived, so a shortfall shows as a failed assertion rather than a hang.
				SpinWait.SpinUntil(() => { lock (Requests) return Requests.Count >= count; }, TimeSpan.FromSeconds(5));
				lock (Requests) return Requests.ToArray();
			}

			public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction) where T : Response => requestAction(new ApiClient(_http));
			public async Task<RequestResult<T>> Request<T>(RequestClaim<T> requestClaim) where T : Response => new RequestResult<T>(await Request(requestClaim.RequestAction));
			/// <summary>
			/// The owner is ignored: every owner's request goes out with the same fixed access
			/// token.
			/// </summary>
			public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, ITokenOwner tokenOwner) where T : Response => Request(requestAction, new Token("eyJa.eyJb.sig", TimeSpan.FromHours(1)));
			public Task<T> Request<T>(Func<ApiClient, Task<T>> requestAction, Token accessToken) where T : Response => requestAction(new ApiClient(_http) { OAuthAccessToken = accessToken.Value });
			/// <summary>
			/// Disabling does nothing here.
			/// </summary>
			public void Disable() { }
		}

		private sealed class RecordingLogger : ILogger
		{
			public readonly List<Exception> Exceptions = new List<Exception>();
			/// <summary>
			/// Only exceptions are kept, from both LogError and LogException; LogMessage keeps
			/// nothing.
			/// </summary>
			public void LogError(string message, Exception exception, ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) => Exceptions.Add(exception);
			public void LogException(Exception exception, ELogLevel level = ELogLevel.Info, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) => Exceptions.Add(exception);
			public void LogMessage(string message, ELogLevel level, INonPIAccount account = null, bool forceLog = false, string callingMethod = "", int callingFileLineNumber = 0) { }
		}

		/// <summary>
		/// xUnit builds a new instance per test, so these fakes and the manager start empty for
		/// each test.
		/// </summary>
		private readonly RecordingUi _ui = new RecordingUi();
		private readonly RecordingApi _api = new RecordingApi();
		private readonly RecordingLogger _logger = new RecordingLogger();
		private readonly LoginStateManager _manager;

		public LoginStateManagerTests()
		{
			// The API address matches the fake's BaseAddress.
			MelvimexCoreGlobals.Use(new SystemConfiguration { MelvimexApi = "http://api.localhost/", MelvimexWebApp = "http://app.localhost/" });
			if (MelvimexCore.Get<ITaskScheduler>() == null)
			{
				MelvimexCore.Set<ITaskScheduler>(new MelvimexTaskScheduler());
			}
			// The fake API and a launcher over it go into MelvimexCore, so pages the manager opens
			// become recorded requests.
			MelvimexCore.Set<IApiService>(_api);
			MelvimexCore.Set(new WebappLauncher(_api));
			// The manager shows its dialogs through the proxy's transparent interface.
			_manager = new LoginStateManager(_ui.Controller, _logger);
		}

		public void Dispose()
		{
			// Removing them keeps this test's fakes, and the SignInService that one test adds, out
			// of later tests.
			MelvimexCore.Remove<IApiService>();
			MelvimexCore.Remove<WebappLauncher>();
			MelvimexCore.Remove<SignInService>();
		}

		/// <summary>
		/// Account with id acc-1, a refresh token and no flag set.
		/// </summary>
		private static PrimaryAccount NewAccount()
			=> new PrimaryAccount(new EmailAddress("user@example.localhost"), true, "acc-1", new Token("refresh-1", TimeSpan.FromDays(1)), new UserConfiguration());

		[Fact]
		public async Task A_user_started_sign_in_asks_for_the_password_and_once_signed_in_loads_the_profile()
		{
			var account = NewAccount();
			_ui.Answer = true;

			// User-started: Checking is shown and closed, then the Password dialog, whose Answer
			// true makes Next report success.
			Assert.True(await _manager.Next(account, isUserOriginated: true));
			Assert.Equal(new[] { "Show:Checking", "Close:Checking", "Show:Password" }, _ui.Calls);

			// Once an access token is stored, an automatic step's last UI call closes Checking,
			// and it sends one request ending in /profile.
			account.TokenStore.SetAccessToken(new Token("access-1", TimeSpan.FromHours(1)));
			Assert.True(await _manager.Next(account));
			Assert.Equal("Close:Checking", _ui.Calls.Last());
			Assert.EndsWith("/profile", _api.Seen(1).Single());
		}

		[Fact]
		public async Task Each_open_stage_shows_its_dialog_once_and_a_later_step_reports_that_dialogs_answer()
		{
			// Each case sets one flag and names the dialog stage it should open.
			var cases = new (Action<PrimaryAccount> State, LoginInteractionStage Stage)[]
			{
				(a => a.MustChangePassword = true, LoginInteractionStage.PasswordChange),
				(a => a.Requires2FA = true, LoginInteractionStage.MFACode),
			};
			foreach (var (state, stage) in cases)
			{
				// A new manager per case, since a manager remembers the dialog it last showed.
				var manager = new LoginStateManager(_ui.Controller, _logger);
				var account = NewAccount();
				state(account);
				_ui.Calls.Clear();
				// With Answer false, the shown dialog counts as cancelled.
				_ui.Answer = false;

				// An automatic step opens the stage's dialog as well; a cancelled dialog is no sign-in.
				Assert.False(await manager.Next(account));
				Assert.Equal(new[] { "Show:" + stage }, _ui.Calls);

				// Confirmed meanwhile: the next step reports it without a second dialog.
				_ui.Last.DialogResult = true;
				Assert.True(await manager.Next(account));
				// Still only the one Show call from before.
				Assert.Single(_ui.Calls);
			}
		}

		[Fact]
		public async Task Two_factor_setup_opens_the_web_apps_security_settings_once_for_the_user_and_is_skipped_when_automatic()
		{
			var account = NewAccount();
			account.Requires2FASetup = true;
			_ui.Answer = true;

			// User-started: Checking is shown but not closed and WaitForMFA follows. The setup is
			// marked in progress, and one web-app request to settings/security is recorded.
			Assert.True(await _manager.Next(account, isUserOriginated: true));
			Assert.True(account.Is2FASetupInProgress);
			Assert.Equal(new[] { "Show:Checking", "Show:WaitForMFA" }, _ui.Calls);
			Assert.Contains("settings/security", _api.Seen(1).Single());

			// While the setup is in progress the next step waits on the same dialog: no second page, no second dialog.
			Assert.True(await _manager.Next(account));
			Assert.Equal(2, _ui.Calls.Count);

			// Automatic, on a fresh account and manager: Next succeeds, clears Requires2FASetup
			// and shows nothing.
			var automatic = NewAccount();
			automatic.Requires2FASetup = true;
			Assert.True(await new LoginStateManager(_ui.Controller, _logger).Next(automatic));
			Assert.False(automatic.Requires2FASetup);
			Assert.Equal(2, _ui.Calls.Count);
			// Pause so that a page opened in the background would have been recorded; the only
			// request is still the user-started one from above.
			Thread.Sleep(100);
			Assert.Single(_api.Requests);
		}

		[Fact]
		public async Task An_automatic_step_never_asks_for_the_password()
		{
			_ui.Answer = true;
			// An automatic step on a plain account returns false and shows no dialog at all, even
			// with Answer true.
			Assert.False(await _manager.Next(NewAccount()));
			Assert.Empty(_ui.Calls);
		}

		[Fact]
		public async Task SSO_shows_the_SAML_dialog_and_an_empty_code_fails_it_so_the_user_is_asked_for_the_password_instead()
		{
			var account = NewAccount();
			account.SsoState = new SSOState(SSOEligibility.Eligible);
			_ui.Answer = true;

			// SamlCode is unset, so the SAML dialog yields no code. SSO is marked failed, and the
			// user-started step falls back to the password dialog.
			Assert.True(await _manager.Next(account, isUserOriginated: true));
			Assert.True(account.SsoState.HasFailed);
			Assert.Equal(new[] { "Show:Checking", "Saml", "Close:Checking", "Show:Password" }, _ui.Calls);
		}

		[Fact]
		public async Task An_SSO_code_the_backend_refuses_fails_SSO_and_one_needing_confirmation_asks_for_the_mailbox_password()
		{
			// As ContainerBuilder builds the sign-in service; only the SAML key adoption is reached here.
			var options = MelvimexCore.Get<Microsoft.Extensions.Options.IOptionsMonitor<SystemConfiguration>>();
			// One trusted-client service, shared by the sign-in service and the confirmation
			// processor, all over the fake API.
			var trustedClients = new Melvimex.Core.Authentication.Service.TrustedClientService(_api);
			// Registered in MelvimexCore for the SAML path; Dispose removes it.
			MelvimexCore.Set(new SignInService(
				new Melvimex.Core.Authentication.Service.AuthenticationService(_api, options, NullLogger<Melvimex.Core.Authentication.Service.AuthenticationService>.Instance),
				trustedClients,
				new Melvimex.Core.Authentication.Service.SSOService(_api),
				new Melvimex.Core.Authentication.Service.MFAService(_api),
				new Melvimex.Core.Account.Processor.AuthConfirmationProcessor(new Melvimex.Core.Account.Service.AccountProfileService(_api), trustedClients),
				new Melvimex.Internal.Account.Processor.AccountProcessor(new AccountRepository(new AccountStore(NullLogger<AccountStore>.Instance))),
				options,
				NullLogger<SignInService>.Instance));
			_ui.SamlCode = "saml-code";
			_ui.Answer = true;

			var refused = NewAccount();
			refused.SsoState = new SSOState(SSOEligibility.Eligible);
			// One 400 for the single request this step sends, a PUT.
			_api.Answers.Enqueue(HttpStatusCode.BadRequest);
			Assert.True(await _manager.Next(refused, isUserOriginated: true));
			Assert.True(refused.SsoState.HasFailed);
			Assert.Equal(new[] { "Show:Checking", "Saml", "Close:Checking", "Show:Password" }, _ui.Calls);
			Assert.StartsWith("PUT ", _api.Seen(1).Single());

			var unconfirmed = NewAccount();
			unconfirmed.SsoState = new SSOState(SSOEligibility.Eligible);
			_ui.Calls.Clear();
			// 409 for the unconfirmed case. This time the step is automatic: it opens SAML and
			// then the mailbox password dialog, which answers null, so Next reports false and SSO
			// is failed.
			_api.Answers.Enqueue(HttpStatusCode.Conflict);
			Assert.False(await new LoginStateManager(_ui.Controller, _logger).Next(unconfirmed));
			Assert.True(unconfirmed.SsoState.HasFailed);
			Assert.Equal(new[] { "Saml", "SamlPassword" }, _ui.Calls);
		}

		[Fact]
		public async Task SSO_already_in_progress_shows_nothing_and_a_failed_forced_SSO_only_shows_the_SSO_failure()
		{
			var running = NewAccount();
			running.SsoState = new SSOState(SSOEligibility.Eligible);
			running.SsoState.MarkAsInProgress();
			// SSO already in progress: the step returns false and shows nothing.
			Assert.False(await _manager.Next(running));
			Assert.Empty(_ui.Calls);

			var forced = NewAccount();
			// The third argument true marks SSO as forced. Once it has failed, only the SSOFailed
			// dialog shows, with no Checking or password dialog, and Answer false gives false.
			forced.SsoState = new SSOState(SSOEligibility.Eligible, "https://idp.localhost/", true);
			forced.SsoState.MarkAsFailed();
			_ui.Answer = false;
			Assert.False(await _manager.Next(forced));
			Assert.Equal(new[] { "Show:SSOFailed" }, _ui.Calls);
		}

		[Fact]
		public async Task A_failing_dialog_is_logged_and_the_step_reports_no_sign_in()
		{
			var account = NewAccount();
			account.Requires2FA = true;
			// From here on the login dialog throws.
			_ui.Failure = new InvalidOperationException("no window");

			Assert.False(await _manager.Next(account));
			// Exactly one exception was logged: the one the dialog threw.
			Assert.Same(_ui.Failure, Assert.Single(_logger.Exceptions));
		}
	}
#pragma warning restore CS0618
}
