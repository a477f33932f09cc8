/*
 * Decides, one caller at a time, whether an account may be signed in again automatically, and if
 * so performs the sign-in through the session manager. The checks run in a fixed order: null
 * account, the configuration switch, an explicit logout recorded by the logout manager, SSO
 * eligibility, an optional non-interactive attempt, then validity. Only when none of them rejects
 * the account does it return true for an account that is already logged in, or fall back to an
 * interactive sign-in. Configuration is read through the options monitor on every call, so a
 * changed setting applies without rebuilding the manager.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Configuration;

namespace Melvimex.Internal.Account.Manager
{
    public class AutoSignInManager : IAutoSignInManager
    {
        #region Fields

        private readonly ISessionManager _sessionManager;
        private readonly IExplicitLogoutManager _explicitLogoutManager;
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
        private readonly ILogger _logger;

        /// <summary>
        /// Held for the whole of TryAutoSignIn, so concurrent callers queue instead of starting
        /// several sign-in flows at once.
        /// </summary>
        private readonly SimpleAsyncLock _lock = new SimpleAsyncLock();

        #endregion

        public AutoSignInManager(
            ISessionManager sessionManager, 
            IExplicitLogoutManager explicitLogoutManager,
            IOptionsMonitor<SystemConfiguration> systemConfiguration,
            ILogger logger)
        {
            _sessionManager = sessionManager;
            _explicitLogoutManager = explicitLogoutManager;
            _systemConfiguration = systemConfiguration;
            _logger = logger;
        }
        
        #region Methods

        public async Task<bool> TryAutoSignIn(IAccount account, 
            bool tryWithoutUserInteraction = false)
        {
            using (await _lock.LockAsync())
            {
                if (account == null)
                {
                    _logger.LogMessage("Not trying to auto re-login: Account is null", ELogLevel.Info);
                    return false;
                }

                if (!_systemConfiguration.CurrentValue.TryAutoReloginSso)
                {
                    _logger.LogMessage("Not trying to auto re-login: TryAutoReloginSso is off", ELogLevel.Info);
                    return false;
                }
                
                // Accounts without a non-blank canonical email skip this check rather than being
                // rejected by it.
                if (!string.IsNullOrWhiteSpace(account?.EmailAddress?.Canonical) && _explicitLogoutManager.HasExplicitlyLoggedOut(account.EmailAddress.Canonical))
                {
                	_logger.LogMessage($"Not trying to auto re-login: Account {account.AccountId} with email {account.EmailAddress.Canonical} has explicitly logged out", ELogLevel.Info);
                	return false;
                }

                // An ineligible account is rejected only when its delegate exists and is itself
                // ineligible. With no delegate, the null-conditional yields null, the comparison
                // with false is false, and the flow continues.
                if (!account.IsEligibleForSSO)
                {
                    if (account.Delegate?.IsEligibleForSSO == false)
                    {
                        _logger.LogMessage(
                            $"Not trying to auto re-login: Account {account.AccountId} with email {account.EmailAddress.Canonical} is not eligible for SSO", ELogLevel.Info);
                        return false;
                    }
                }

                // Runs only when the caller asks for it and a refresh token is present. Its result
                // is not used directly; the account's state is re-read by the checks below.
                if (account.RefreshToken.HasValue && tryWithoutUserInteraction)
                {
                    _logger.LogMessage(
                        $"Trying to auto re-login: Account {account.AccountId} with email {account.EmailAddress.Canonical}", ELogLevel.Info);
                    
                    await _sessionManager.SignInWithoutInteraction(account);
                }
                
                // Both conditions must hold to abort; an invalid account with any other connection
                // status continues.
                if (!account.IsValidAccount && account.ConnectionStatus == Models.ConnectionStatus.InvalidAccount)
                {
                    _logger.LogMessage(
                        $"Not trying to auto re-login: Account {account.AccountId} with email {account.EmailAddress.Canonical}: not valid and not an account", ELogLevel.Info);
				
                    return false;
                }

                // Short-circuits: an account already logged in, possibly by the non-interactive
                // attempt above, returns true without prompting. Otherwise the interactive
                // sign-in's result is returned.
                return account.IsLoggedIn || await _sessionManager.SignInWithInteractionAsync(account);
            }
        }

        #endregion
    }
}
