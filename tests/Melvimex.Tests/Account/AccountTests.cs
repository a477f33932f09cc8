/*
 * Checks how a PrimaryAccount ranks its sign-in flags into LoginState and ConnectionStatus. It
 * then sends ApiService requests to a LocalBackend with one middleware registered per test, and
 * finally runs a delegated account through AccountProcessor. Small fakes in the file stand in for
 * the API client factory, persistent data, session manager and version service, and they count or
 * record what the code under test asked of them. Every test gets a fresh SystemConfiguration from
 * the constructor, while the task scheduler is set in the shared MelvimexCore only once and then
 * kept. In the request tests the backend's reply is set up with Answer before the request is
 * awaited, and the Answer task is awaited after it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Collections;
using Melvimex.Common.Interfaces;
using Melvimex.Communication.Api;
using Melvimex.Configuration;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Http.Middleware;
using Melvimex.Core.Http.Service;
using Melvimex.Http;
using Melvimex.Internal;
using Melvimex.Internal.Account.Manager;
using Melvimex.Internal.Account.Middleware;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Support.Middleware;
using Melvimex.Internal.Support.Model;
using Melvimex.Internal.Support.Service.Contracts;
using Melvimex.Mail;
using Melvimex.Tests.Api;
using Melvimex.Tests.Internal;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Melvimex.Tests.Account
{
    /// <summary>
    /// Part 013's account core: the sign-in step an account is in, its connection state, and the API middleware
    /// that refreshes a refused token (TokenRefreshMiddleware) or cuts off an unsupported version
    /// (VersionSupportMiddleware with ApiService.Disable, 004), built as ContainerBuilder and ApplicationConfiguration do.
    /// </summary>
    [Collection(nameof(MelvimexCoreGlobals))]
    public class AccountTests
    {
        /// <summary>
        /// Shared refresh token. An account built with it has a refresh token; the default Token
        /// that NewAccount passes otherwise is what the test of a missing refresh token uses.
        /// </summary>
        private static readonly Token Refresh = new Token("refresh-1", TimeSpan.FromDays(1));

        public AccountTests()
        {
            // Replaces the global configuration for each test, which also undoes the
            // AutoEnableSsoAccounts setting that one test switches on.
            MelvimexCoreGlobals.Use(new SystemConfiguration());
#pragma warning disable CS0618
            if (MelvimexCore.Get<ITaskScheduler>() == null)
            {
                MelvimexCore.Set<ITaskScheduler>(new MelvimexTaskScheduler());
            }
#pragma warning restore CS0618
        }

        /// <summary>
        /// accountId defaults to acc-1 and refresh to the default Token. Pass accountId null to get
        /// an account without id.
        /// </summary>
        private static PrimaryAccount NewAccount(string accountId = "acc-1", Token refresh = default)
            => new PrimaryAccount(new EmailAddress("user@example.localhost"), true, accountId, refresh, new UserConfiguration());

        [Fact]
        public void Login_state_asks_for_SSO_then_2FA_then_2FA_setup_then_password_change_then_password()
        {
            var account = NewAccount(refresh: Refresh);
            // With only a refresh token and no flag set, the account still needs its password.
            Assert.Equal(LoginState.RequiresPassword, account.LoginState);

            // Each flag set below outranks the one set before it, giving the order SSO, 2FA, 2FA
            // setup, password change, password. With all four set, an eligible SSO state wins.
            account.MustChangePassword = true;
            Assert.Equal(LoginState.MustChangePassword, account.LoginState);
            account.Requires2FASetup = true;
            Assert.Equal(LoginState.Requires2FASetup, account.LoginState);
            account.Requires2FA = true;
            Assert.Equal(LoginState.Requires2FA, account.LoginState);
            account.SsoState = new SSOState(SSOEligibility.Eligible);
            Assert.Equal(LoginState.AuthenticateWithSSO, account.LoginState);

            account.SsoState = new SSOState(SSOEligibility.Ineligible);
            // LoggedIn needs every flag cleared, SSO not eligible and an access token in the token
            // store.
            account.MustChangePassword = account.Requires2FA = account.Requires2FASetup = false;
            account.TokenStore.SetAccessToken(new Token("access-1", TimeSpan.FromHours(1)));
            Assert.Equal(LoginState.LoggedIn, account.LoginState);
        }

        [Fact]
        public void Connection_state_puts_a_password_change_before_2FA_and_an_account_without_id_is_invalid()
        {
            var account = NewAccount(refresh: Refresh);
            account.Requires2FA = true;
            account.UpdateConnectionState();
            // Requires2FA alone maps to MFARequired.
            Assert.Equal(ConnectionStatus.MFARequired, account.ConnectionStatus);

            // Adding MustChangePassword turns the connection status to NotLoggedIn, while
            // LoginState still reports Requires2FA, so the two rank these flags in opposite
            // orders.
            account.MustChangePassword = true;
            account.UpdateConnectionState();
            Assert.Equal(ConnectionStatus.NotLoggedIn, account.ConnectionStatus);
            Assert.Equal(LoginState.Requires2FA, account.LoginState);

            var withoutId = NewAccount(accountId: null);
            withoutId.SsoState = new SSOState(SSOEligibility.Ineligible);
            // The id is set to null again before the status is worked out; without id and without
            // SSO eligibility the account is InvalidAccount.
            withoutId.UpdateAccountId(null);
            withoutId.UpdateConnectionState();
            Assert.Equal(ConnectionStatus.InvalidAccount, withoutId.ConnectionStatus);

            // With AutoEnableSsoAccounts on and SSO eligible, the same account without id only
            // counts as NotLoggedIn. This configuration lasts until the next test's constructor
            // replaces it.
            MelvimexCoreGlobals.Use(new SystemConfiguration { AutoEnableSsoAccounts = true });
            withoutId.SsoState = new SSOState(SSOEligibility.Eligible);
            withoutId.UpdateConnectionState();
            Assert.Equal(ConnectionStatus.NotLoggedIn, withoutId.ConnectionStatus);
        }

        /// <summary>
        /// Hands ApiService an ApiClient over one HttpClient aimed at the local backend, so every
        /// request of a test reaches that backend.
        /// </summary>
        private sealed class Factory : IApiClientFactory
        {
            private readonly HttpClient _http;
            public Factory(Uri baseAddress) { _http = new HttpClient { BaseAddress = baseAddress }; }
            public object Create() => new ApiClient(_http);
        }

        /// <summary>
        /// In-memory persistent data keyed by (bucket, key). Set returns the stored value and Get
        /// gives null for a missing key. GetAll and whole-bucket Remove throw
        /// NotSupportedException, so any call to them fails the test.
        /// </summary>
        private sealed class MemoryData : IPersistentData
        {
            private readonly ConcurrentDictionary<(string, string), string> _values = new ConcurrentDictionary<(string, string), string>();
            public string Get(string bucket, string key) => _values.TryGetValue((bucket, key), out var value) ? value : null;
            public IEnumerable<KeyValuePair<string, string>> GetAll(string key) => throw new NotSupportedException();
            public bool Remove(string bucket) => throw new NotSupportedException();
            public bool Remove(string bucket, string key) => _values.TryRemove((bucket, key), out _);
            public string Set(string bucket, string key, string value) => _values[(bucket, key)] = value;
        }

        /// <summary>Signs the account in as a token sign-in would: a fresh access token.</summary>
        private sealed class TokenSignIn : ISessionManager
        {
            /// <summary>
            /// Counts calls, so tests can tell whether the refresh middleware signed in again.
            /// </summary>
            public int SignIns;
            public Task SignInWithoutInteraction(IAccount account)
            {
                SignIns++;
                // The new token's value is what the refresh test then looks for in the backend's
                // Authorization header.
                account.TokenStore.SetAccessToken(new Token("access-new", TimeSpan.FromHours(1)));
                return Task.CompletedTask;
            }
            /// <summary>
            /// The interactive and sign-out members throw, so any use of them fails the test.
            /// </summary>
            public bool SignInWithInteraction(IAccount account, bool isUserOriginated = false) => throw new NotSupportedException();
            public Task<bool> SignInWithInteractionAsync(IAccount account, bool isUserOriginated = false) => throw new NotSupportedException();
            public Task SignOut(IAccount account) => throw new NotSupportedException();
            public Task SignOutIfExpired(IAccount account) => throw new NotSupportedException();
            public Task Close(IAccount account) => throw new NotSupportedException();
        }

        private sealed class Versions : IVersionSupportService
        {
            /// <summary>
            /// Supported feeds the validation result; Failed makes the check return null in place
            /// of a result.
            /// </summary>
            public bool Supported;
            public bool Failed;
            public Task<VersionCheckResult> CheckCurrentVersion(string lang = "")
                => Task.FromResult(Failed ? null : new VersionCheckResult("1.0", new VersionValidationResult(Supported), false));
            public Task<VersionCheckResult> CheckVersion(string productVersion, string lang = "") => throw new NotSupportedException();
        }

        /// <summary>
        /// Minimal profile body for a successful answer.
        /// </summary>
        private const string Profile = "{\"email\":\"user@example.localhost\"}";

        /// <summary>
        /// The middleware manager is returned along with the service, so a test registers its
        /// middleware on the same instance that was handed to ApiService.
        /// </summary>
        private static (ApiService Api, HttpMiddlewareManager Middleware) NewApi(LocalBackend backend)
        {
            var middleware = new HttpMiddlewareManager();
            return (new ApiService(new Factory(backend.BaseAddress), middleware), middleware);
        }

        [Fact]
        public async Task Refused_access_token_signs_in_again_with_the_refresh_token_and_repeats_the_request_once()
        {
            using var backend = new LocalBackend();
            var (api, middleware) = NewApi(backend);
            var sessions = new TokenSignIn();
            var logouts = new ExplicitLogoutManager(new AccountRepository(new AccountStore(NullLogger<AccountStore>.Instance)), new MemoryData());
            middleware.Register(new TokenRefreshMiddleware(sessions, api, logouts, NullLogger<TokenRefreshMiddleware>.Instance));
            var account = NewAccount(refresh: Refresh);
            account.TokenStore.SetAccessToken(new Token("access-old", TimeSpan.FromHours(1)));

            // Both replies are queued in order from a background task, 401 first and then 200 with
            // the profile, because the repeated request is sent inside the one Request call and
            // needs its reply before that call returns.
            var answered = Task.Run(async () =>
            {
                await backend.Answer(HttpStatusCode.Unauthorized, "{\"message\":\"expired\"}");
                await backend.Answer(HttpStatusCode.OK, Profile);
            });
            // Trace: the old token draws 401, the middleware signs in once and gets access-new,
            // and the request goes out again and gets 200.
            var response = await api.Request(client => client.Profile.Get(), account);
            await answered;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(1, sessions.SignIns);
            // The Authorization header seen by the backend carries the new token, so the repeat
            // used the refreshed sign-in.
            Assert.Contains("access-new", backend.Authorization);
        }

        [Fact]
        public async Task Refused_request_is_left_alone_without_refresh_token_or_after_an_explicit_sign_out()
        {
            using var backend = new LocalBackend();
            var (api, middleware) = NewApi(backend);
            var sessions = new TokenSignIn();
            var logouts = new ExplicitLogoutManager(new AccountRepository(new AccountStore(NullLogger<AccountStore>.Instance)), new MemoryData());
            middleware.Register(new TokenRefreshMiddleware(sessions, api, logouts, NullLogger<TokenRefreshMiddleware>.Instance));

            // signedOut has a refresh token but an explicit sign-out on record; noRefresh has an
            // access token but only the default refresh token.
            var signedOut = NewAccount(refresh: Refresh);
            signedOut.TokenStore.SetAccessToken(new Token("access-old", TimeSpan.FromHours(1)));
            logouts.AddOrUpdateExplicitLogoutStatus(signedOut, true);
            var noRefresh = NewAccount();
            noRefresh.TokenStore.SetAccessToken(new Token("access-old", TimeSpan.FromHours(1)));

            foreach (var account in new[] { signedOut, noRefresh })
            {
                // Only one reply per account, so a repeated request would find no reply waiting.
                var answered = backend.Answer(HttpStatusCode.Unauthorized, "{\"message\":\"expired\"}");
                var response = await api.Request(client => client.Profile.Get(), account);
                await answered;
                // The 401 reaches the caller unchanged.
                Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            }

            // Neither account made the middleware sign in again.
            Assert.Equal(0, sessions.SignIns);
        }

        [Fact]
        public async Task Unsupported_version_marks_the_answer_unavailable_and_disables_the_api_service()
        {
            using var backend = new LocalBackend();
            var (api, middleware) = NewApi(backend);
            // Supported at first, so the account's first request passes untouched.
            var versions = new Versions { Supported = true };
            middleware.Register(new VersionSupportMiddleware(versions, api));
            var account = NewAccount(refresh: Refresh);
            account.TokenStore.SetAccessToken(new Token("access-1", TimeSpan.FromHours(1)));

            var answered = backend.Answer(HttpStatusCode.OK, Profile);
            Assert.Equal(HttpStatusCode.OK, (await api.Request(client => client.Profile.Get(), account)).StatusCode);
            await answered;

            // Now unsupported: the backend still answers 200 to this request, yet the caller gets
            // 503.
            versions.Supported = false;
            answered = backend.Answer(HttpStatusCode.OK, Profile);
            Assert.Equal(HttpStatusCode.ServiceUnavailable, (await api.Request(client => client.Profile.Get(), account)).StatusCode);
            await answered;

            // Cut off before it is sent: nothing answers on the backend, so a request that went out would hang.
            await Assert.ThrowsAnyAsync<Exception>(() => api.Request(client => client.Profile.Get(), account));
        }

        [Fact]
        public async Task Failed_version_check_lets_the_request_through()
        {
            using var backend = new LocalBackend();
            var (api, middleware) = NewApi(backend);
            // A null check result lets the request through with the backend's 200.
            middleware.Register(new VersionSupportMiddleware(new Versions { Failed = true }, api));
            var account = NewAccount(refresh: Refresh);
            account.TokenStore.SetAccessToken(new Token("access-1", TimeSpan.FromHours(1)));

            var answered = backend.Answer(HttpStatusCode.OK, Profile);
            Assert.Equal(HttpStatusCode.OK, (await api.Request(client => client.Profile.Get(), account)).StatusCode);
            await answered;
        }

        private sealed class Recorder : IAccountProcessor
        {
            /// <summary>
            /// Accounts in the order they were handed over.
            /// </summary>
            public readonly List<IAccount> Seen = new List<IAccount>();
            public Task Process(IAccount account)
            {
                Seen.Add(account);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task Processing_a_delegated_account_runs_every_registered_processor()
        {
            // Processors are registered on the AccountProcessor after it is built.
            var processor = new Melvimex.Internal.Account.Processor.AccountProcessor(new AccountRepository(new AccountStore(NullLogger<AccountStore>.Instance)));
            var first = new Recorder();
            var second = new Recorder();
            processor.Register(first);
            processor.Register(second);
            // Delegated account acc-2, with acc-1 as its last argument.
            var delegated = new DelegatedAccount(new EmailAddress("delegate@example.localhost"), false, "acc-2", Refresh, new UserConfiguration(), "acc-1");

            await processor.Process(delegated);

            // Each processor saw the delegated account exactly once.
            Assert.Equal(new IAccount[] { delegated }, first.Seen);
            Assert.Equal(new IAccount[] { delegated }, second.Seen);
        }
    }
}
