/*
 * Applies a successful authentication result to an account. It stores the returned account id and
 * tokens, copies the must-change-password flag, and decides whether a second factor is still
 * needed. A second factor is demanded only when the server asks for one and the account's stored
 * trusted-device token does not verify. The profile progress check is then started.
 */
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Core.Account.Processor.Contracts;
using Melvimex.Core.Account.Service.Contracts;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using System;
using Microsoft.Extensions.Logging;

namespace Melvimex.Core.Account.Processor
{
    public class AuthConfirmationProcessor : IAuthConfirmationAwareProcessor
    {
        private readonly IAccountProfileService _accountProfileService;
        private readonly ITrustedClientTokenVerificationService _trustedClientService;

        public AuthConfirmationProcessor(
            IAccountProfileService accountProfileVerificationService,
            ITrustedClientTokenVerificationService trustedClientService)
        {
            _accountProfileService = accountProfileVerificationService;
            _trustedClientService = trustedClientService;
        }

        public async Task Process(IAccount account, AuthConfirmation confirmation)
        {
            // Empty tokens are only logged at debug level. Processing continues and stores them
            // anyway.
            if (string.IsNullOrEmpty(confirmation.AccessToken.Value) || string.IsNullOrEmpty(confirmation.RefreshToken.Value))
            {
                MelvimexCore.Get<ILogger>().LogDebug($"Auth confirmation has empty access token or refresh token for {account.EmailAddress.Canonical}, has accesstoken? {confirmation.AccessToken.HasValue}, has refreshtoken? {confirmation.RefreshToken.HasValue}");
            }

            account.UpdateAccountId(confirmation.AccountId);
            account.UpdateAccountId(confirmation.AccountId);
            account.TokenStore.Set(confirmation.AccessToken, confirmation.RefreshToken);
            account.MustChangePassword = confirmation.MustChangePassword;
            // This call is awaited, so the trusted-device token in the account config is replaced
            // before Process continues.
            account.Requires2FA = await Assert2FARequired(confirmation.Requires2FA, account);
            // The check is started but not awaited, so Process can return before Requires2FASetup
            // and HasProofOfDelivery are set on the account.
            _ = _accountProfileService.VerifyProfileProgress(account);
        }

        /// <summary>
        /// Example: the server requires 2FA and the stored trusted-device token verifies, so the
        /// result is false. If that token is missing or rejected, the status is Invalid and the
        /// result is true.
        /// </summary>
        private async Task<bool> Assert2FARequired(bool requires2FA, IAccount account)
        {
            if (!requires2FA)
            {
                return false;
            }

            var trustedClientVerification = await _trustedClientService.VerifyToken(account.Config.TrustedDeviceToken, account.AccessToken);
            // The token returned by the check replaces the stored one in every case. With
            // TrustedClientService it is null when the status is Invalid.
            account.Config.TrustedDeviceToken = trustedClientVerification.Token;

            return trustedClientVerification.Status is TrustedClientStatus.Invalid;
        }
    }
}
