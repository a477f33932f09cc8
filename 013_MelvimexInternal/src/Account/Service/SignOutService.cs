/*
 * Handles sign-out for an account in two stages. SignOut first asks the token revoke service to
 * revoke the refresh token. FinalizeTokenRevokation then clears local state: it unsets the tokens,
 * saves the config, recomputes the connection state, runs the post-sign-out processors and closes
 * the account.
 */
using Microsoft.Extensions.Logging;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Account.Service
{
    public class SignOutService 
    {
        private readonly ITokenRevokeService _tokenRevokeService;
        private readonly IMelvimexWebSocket _melvimexWebSocket;
        private readonly IPostSignOutProcessor _postSignOutProcessor;
        private readonly ILogger _logger;

        public SignOutService(ITokenRevokeService tokenRevokeService, IMelvimexWebSocket melvimexWebSocket, 
            IPostSignOutProcessor postSignOutProcessor, ILogger<SignOutService> logger)
        {
            _tokenRevokeService = tokenRevokeService;
            _melvimexWebSocket = melvimexWebSocket;
            _postSignOutProcessor = postSignOutProcessor;
            _logger = logger;
        }

        public async Task SignOut(IAccount account)
        {
            try
            {
                await _tokenRevokeService.Revoke(account.RefreshToken);
            }
            finally
            {
                // The finally block runs local cleanup even if remote revocation throws; that
                // exception still propagates after cleanup.
                await FinalizeTokenRevokation(account);
            }
        }

        public async Task FinalizeTokenRevokation(IAccount account)
        {
            _logger.LogDebug($"Finalizing token revocation for account {account.EmailAddress}");
            // Tokens are unset before the config is saved and the connection state recomputed, so
            // both reflect the signed-out state.
            account.TokenStore.Unset();
            MelvimexCore.Get<IUserConfigurationManager>().Update(account.Config, account);
            account.UpdateConnectionState();
            // Post-sign-out processors run before Close, while the account is still open.
            await _postSignOutProcessor.Process(account);
            await Close(account);
        }

        /// <summary>
        /// Unsubscribes from the web socket before closing the account, and closes only Melvimex
        /// accounts.
        /// </summary>
        public async Task Close(IAccount account)
        {
            _melvimexWebSocket.UnsubscribeAccount(account);
            if (account is IMelvimexAccount melvimexAccount)
            {
                await melvimexAccount.Close();
            }
        }
    }
}
