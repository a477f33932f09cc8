/*
 * Coordinates account sign-in and sign-out by handing the work to the sign-in and sign-out
 * services, the session provider and the login-state manager, and by turning their expected
 * exceptions into log entries and false or empty results. Interactive sign-in swaps a delegated
 * account for its primary account, checks SSO state, then lets the login-state manager decide the
 * outcome; a blocking wrapper runs that flow on the thread pool. Token sign-in goes through
 * EnsureSingleSignInTask, so concurrent calls for one account share a single SignInWithToken run,
 * and then loads the profile. Once an account ends up logged in, its explicit-logout status is set
 * to false.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using Melvimex.Accounts;
using Melvimex.Core.Authentication.Exception; // for AuthenticationException, RevokeException, SessionRetrievalException
using Melvimex.Core.Account.Exception;        // for ProfileProgressVerificationException
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Account.Service;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Core.Account.Model;
using Melvimex.Core.Account.Provider; // for AccountSessionProvider

namespace Melvimex.Internal.Account.Manager
{
    public class SessionManager : ISessionManager
    {
        /// <summary>
        /// Holds at most one in-flight token sign-in task per account, keyed through the account's
        /// own equality. Entries are added and removed only by EnsureSingleSignInTask.
        /// </summary>
        readonly ConcurrentDictionary<IAccount, Task> _pendingSignInTasks = new ConcurrentDictionary<IAccount, Task>();
        private readonly SignInService _signInService;
        private readonly SignOutService _signOutService;
        private readonly AccountSessionProvider _accountSessionProvider;
        private readonly AccountRepository _accountRepository;
        private readonly ILoginStateManager _loginStateProvider;
        private readonly IExplicitLogoutManager _explicitLogoutManager;
        private readonly ILogger _logger;

        private readonly object _loginWithTokenLock = new object();

        public SessionManager(
            SignInService signInService,
            SignOutService signOutService,
            AccountSessionProvider accountSessionProvider,
            AccountRepository accountRepository,
            ILoginStateManager loginStateProvider,
            IExplicitLogoutManager explicitLogoutManager,
            ILogger logger)
        {
            _signInService = signInService;
            _signOutService = signOutService;
            _accountSessionProvider = accountSessionProvider;
            _accountRepository = accountRepository;
            _loginStateProvider = loginStateProvider;
            // Only this dependency is null-checked, so a null explicitLogoutManager makes
            // construction throw ArgumentNullException while the other arguments are stored as
            // given.
            _explicitLogoutManager = explicitLogoutManager ?? throw new ArgumentNullException(nameof(explicitLogoutManager));
            _logger = logger;
        }

        public bool SignInWithInteraction(
            IAccount account,
            bool isUserOriginated = false)
        {
            try
            {
                // Run the async code on a background thread with its own context to prevent deadlock
                var result = System.Threading.Tasks.Task.Run(async () => 
                    await SignInWithInteractionAsync(account, isUserOriginated)
                ).GetAwaiter().GetResult();

                // This is checked after the flow has finished and whatever it returned, so the
                // explicit-logout status is cleared whenever the account is logged in at this
                // point.
                if (account.IsLoggedIn)
                {
                    _explicitLogoutManager.AddOrUpdateExplicitLogoutStatus(account, false);
                }

                return result;
            }
            catch (InvalidOperationException exception)
            {
                // GetResult rethrows the task's exception without wrapping it in an
                // AggregateException, so an InvalidOperationException raised inside the run
                // arrives here directly; it is logged at Info and the call reports false.
                _logger.LogException(exception, ELogLevel.Info, account);
                return false;
            }
        }

        public async Task<bool> SignInWithInteractionAsync(IAccount account, bool isUserOriginated = false)
        {
            try
            {
                // A delegated account is replaced by its primary account, and the catch below then
                // logs the replacement rather than the account the caller passed.
                account = EnsurePrimaryAccount(account);
                // Resolves SignInService from MelvimexCore instead of using the injected
                // _signInService.
                await MelvimexCore.Get<SignInService>().CheckSSOState(account);

                // The login-state manager alone decides the returned value; isUserOriginated is
                // passed to it unchanged.
                bool result = await _loginStateProvider.Next(account, isUserOriginated);
                return result;
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogException(exception, ELogLevel.Info, account);
                return false;
            }
        }

        public async Task SignInWithoutInteraction(IAccount account)
        {
            try
            {
                // Without a refresh token there is nothing to sign in with, so only the SSO state
                // is checked; an exception from that check goes to the catch clauses below.
                if (!account.RefreshToken.HasValue)
                {
                    _logger.LogMessage($"Sign-in with token not performed for account {account.AccountId ?? "<uninitialized>"} with email {account.EmailAddress.Canonical}: No refresh token set", ELogLevel.Info);
                    await _signInService.CheckSSOState(account);
                    return;
                }

                // Concurrent calls for the same account await one shared attempt, and a failure is
                // rethrown to every waiter and handled by the catch clauses below.
                await EnsureSingleSignInTask(account);

                await (account as IMelvimexAccount).Profile.LoadProfile(false);

                if (account.IsLoggedIn)
                {
                    _explicitLogoutManager.AddOrUpdateExplicitLogoutStatus(account, false);
                }

                _logger.LogMessage($"Sign-in with token succeeded for account {account.AccountId} with email {account.EmailAddress.Canonical}", ELogLevel.Info);
            }
            catch (AuthenticationException exception)
            {
                _logger.LogMessage($"Sign-in with token failed (Reason: {exception.Reason}) for account {account.AccountId} with email {account.EmailAddress.Canonical}", ELogLevel.Info);

                // Only the InvalidRefreshToken reason finalizes token revocation, but every
                // authentication failure then re-checks SSO state. An SSOStateRetrievalException
                // from that check is logged and dropped. Any other exception thrown inside this
                // catch block is not handled by the catch clauses that follow it and leaves the
                // method.
                if (exception.Reason == Core.Authentication.Exception.AuthenticationErrorReason.InvalidRefreshToken)
                {
                    await _signOutService.FinalizeTokenRevokation(account);
                }
                try
                {
                    await _signInService.CheckSSOState(account);
                }
                catch (SSOStateRetrievalException exceptionSSO)
                {
                    _logger.LogMessage(exceptionSSO.Message, ELogLevel.Info, account: account);
                }
            }
            catch (ProfileProgressVerificationException exception)
            {
                _logger.LogException(exception, account: account);
            }
            catch (TrustedClientVerificationException exception)
            {
                _logger.LogMessage(exception.Message, ELogLevel.Info, account: account);
            }
            catch (Exception exception)
            {
                // Any other exception from the try block is logged twice, first in full and then
                // as its message only, and is not rethrown.
                _logger.LogMessage($"SignInWithoutInteraction => Exception => {exception}", ELogLevel.Info, account: account);
                _logger.LogMessage(exception.Message, ELogLevel.Info, account: account);
            }
        }

        public async Task SignOut(IAccount account)
        {
            try
            {
                // RevokeException and InvalidOperationException are logged at Info and swallowed;
                // any other exception reaches the caller.
                await _signOutService.SignOut(account);
            }
            catch (RevokeException exception)
            {
                _logger.LogMessage(exception.Message, ELogLevel.Info, account: account);
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogMessage(exception.Message, ELogLevel.Info, account: account);
            }
        }

        public async Task SignOutIfExpired(IAccount account)
        {
            try
            {
                // With neither an access token nor a refresh token, the account is signed out
                // without asking the session provider.
                if (!account.AccessToken.HasValue && !account.RefreshToken.HasValue)
                {
                    await SignOut(account);
                    return;
                }
                SessionState sessionState = await _accountSessionProvider.ForAccount(account);
                // Otherwise the provider's session state decides, and an unexpired session leaves
                // the account signed in.
                if (sessionState.HasExpired)
                {
                    await SignOut(account);
                }
            }
            catch (SessionRetrievalException exception)
            {
                // Only the Unauthorized reason signs the account out, and every
                // SessionRetrievalException is logged afterwards, including after a sign-out.
                if (exception.Reason == SessionRetrievalErrorReason.Unauthorized)
                {
                    await SignOut(account);
                }
                _logger.LogMessage(exception.Message, ELogLevel.Info, account: account);
            }
            catch (AuthenticationException exception)
            {
                // Only the InvalidRefreshToken reason signs the account out; other authentication
                // failures are just logged.
                if (exception.Reason == AuthenticationErrorReason.InvalidRefreshToken)
                {
                    await SignOut(account);
                }
                _logger.LogMessage(exception.Message, ELogLevel.Info, account: account);
            }
        }

        public async Task Close(IAccount account)
        {
            await _signOutService.Close(account);
        }

        /// <summary>
        /// Returns a non-delegated account unchanged. For a delegated account it returns the
        /// primary account from the repository; if that lookup throws InvalidOperationException, it
        /// logs the exception and falls back to the delegated account.
        /// </summary>
        private IAccount EnsurePrimaryAccount(IAccount account)
        {
            if (!account.IsDelegated)
            {
                return account;
            }
            try
            {
                return _accountRepository.GetPrimary(account);
            }
            catch (InvalidOperationException exception)
            {
                _logger.LogException(exception, account: account);
                return account;
            }
        }

        /// <summary>
        /// Only the first caller for an account runs SignInWithToken, and later callers await the
        /// same task until its entry is removed. For example, when calls A and B overlap, A's
        /// GetOrAdd stores A's task and gets it back, so A runs the sign-in. B's GetOrAdd returns
        /// A's task, which is not B's own, so B skips the block and awaits A's outcome. The task B
        /// created is simply dropped.
        /// </summary>
        private async Task EnsureSingleSignInTask(IAccount account)
        {
            TaskCompletionSource<int> taskCompletionSource = new TaskCompletionSource<int>();
            Task newTask = taskCompletionSource.Task;
            Task pendingTask = _pendingSignInTasks.GetOrAdd(account, newTask);

            if (pendingTask == newTask)
            {
                try
                {
                    // Without a refresh token, the shared task fails with an InvalidRefreshToken
                    // AuthenticationException, which the caller's catch treats the same way as a
                    // rejected token.
                    if (account.RefreshToken.HasValue)
                    {
                        await _signInService.SignInWithToken(account);
                        taskCompletionSource.SetResult(0);
                    }
                    else
                    {
                        taskCompletionSource.SetException(new AuthenticationException(Core.Authentication.Exception.AuthenticationErrorReason.InvalidRefreshToken));
                    }
                }
                catch (Exception exception)
                {
                    taskCompletionSource.SetException(exception);
                }
                finally
                {
                    // The entry is removed in finally, after the task has been completed, so the
                    // next call after a finished attempt starts a new attempt instead of reusing
                    // the old task.
                    _pendingSignInTasks.TryRemove(account, out _);
                }
            }
            // The caller that ran the sign-in awaits its own task as well, so it sees the same
            // result or exception as every other waiter.
            await pendingTask;
        }
    }
}
