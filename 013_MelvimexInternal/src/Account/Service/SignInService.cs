/*
 * Signs accounts in by refresh token, password or SSO authorization code, verifies MFA codes and
 * loads SSO state. Each sign-in path gets an AuthConfirmation from the multi-method authentication
 * service and passes it, with the account, to the confirmation processor. The post-sign-in
 * processor runs only if the account's 2FA state is still unset after that. MFA verification
 * clears Requires2FA and then always runs the post-processor. The token and SSO paths log failures
 * and rethrow them.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Core.Account.Processor.Contracts;
using Melvimex.Core.Account.Service.Contracts;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Http;
using Melvimex.Communication.Api.Models;
using Melvimex.Common;

namespace Melvimex.Internal.Account.Service;

public class SignInService : ITokenSignInService
{
    private readonly IMultiMethodAuthenticationService _authenticationService;
    private readonly ITrustedClientTokenService _trustedClientService;
    private readonly ISSOService _ssoService;
    private readonly IMFACodeVerificationService _mfaService;
    private readonly IAuthConfirmationAwareProcessor _authConfirmationProcessor;
    private readonly IPostSignInProcessor _postSignInProcessor;
    private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
    private readonly ILogger<SignInService> _logger;

    public SignInService(
        IMultiMethodAuthenticationService authenticationService,
        ITrustedClientTokenService trustedClientService,
        ISSOService ssoService,
        IMFACodeVerificationService mfaService,
        IAuthConfirmationAwareProcessor authConfirmationProcessor,
        IPostSignInProcessor postSignInProcessor,
        IOptionsMonitor<SystemConfiguration> systemConfiguration,
        ILogger<SignInService> logger)
    {
        _authenticationService = authenticationService;
        _trustedClientService = trustedClientService;
        _ssoService = ssoService;
        _mfaService = mfaService;
        _authConfirmationProcessor = authConfirmationProcessor;
        _postSignInProcessor = postSignInProcessor;
        _systemConfiguration = systemConfiguration;
        _logger = logger;
    }

    public async Task SignInWithToken(IAccount account)
    {
        // Yielding first lets the caller get the task back before any logging or authentication
        // work runs.
        await Task.Yield();

        try
        {
            _logger.LogDebug($"SignInWithToken => EmailAddress: '{account?.EmailAddress?.Canonical}'");
            _logger.LogDebug($"SignInWithToken => IsDelegated: '{account?.IsDelegated}'");
            _logger.LogDebug($"SignInWithToken => HasRefreshToken: '{account?.RefreshToken.HasValue}'");

            // Delegated accounts use the Delegate grant type and all others use RefreshToken; both
            // send the stored refresh token with a lifetime based on StaySignedIn.
            AuthConfirmation refreshConfirmation = await _authenticationService.AuthenticateWithToken(
                account.EmailAddress, account.RefreshToken, GetRefreshTokenLifetime(account), account.IsDelegated ? EGrantType.Delegate : EGrantType.RefreshToken
            );

            _logger.LogDebug($"SignInWithToken => AuthenticateWithToken Finished => AccessToken: '{refreshConfirmation?.AccessToken.HasValue}'");
            _logger.LogDebug($"SignInWithToken => AuthenticateWithToken Finished => RefreshToken: '{refreshConfirmation?.RefreshToken.HasValue}'");

            // The 2FA check below is read after processing, so it sees whatever state the
            // processor leaves on the account.
            await _authConfirmationProcessor.Process(account, refreshConfirmation!);

            _logger.LogDebug($"SignInWithToken => AuthenticateWithToken Process Finished => EmailAddress: '{account?.EmailAddress?.Canonical}'");

            // When 2FA state is already set, this path skips post-processing; VerifyMFACode runs
            // it after a successful code check.
            if (account!.Is2FAStateNotSet)
            {
                await _postSignInProcessor.Process(account);

                _logger.LogDebug($"SignInWithToken => AuthenticateWithToken Postprocess Finished => EmailAddress: '{account?.EmailAddress?.Canonical}'");
            }
        }
        catch (Exception e)
        {
            // The failure is logged with the account address and rethrown unchanged, so callers
            // still see the original exception.
            _logger.LogError(e, "SignInWithToken Failed => EmailAddress: '{EmailAddress}", account?.EmailAddress?.Canonical);
            throw;
        }
    }

    public async Task SignInWithPassword(IAccount account, string password)
    {
        // Unlike the token and SSO paths, this path has no catch or logging, so failures propagate
        // without a log entry here.
        AuthConfirmation? newConfirmation = await _authenticationService.AuthenticateWithPassword(account.EmailAddress, password, GetRefreshTokenLifetime(account));

        await _authConfirmationProcessor.Process(account, newConfirmation!);

        if (account.Is2FAStateNotSet)
        {
            await _postSignInProcessor.Process(account);
        }
    }

    public async Task SignInWithSSO(IAccount account, string authorizationCode, string? password = null)
    {
        try
        {
            _logger.LogDebug($"SignInWithSSO => EmailAddress: '{account?.EmailAddress?.Canonical}'");
            _logger.LogDebug($"SignInWithSSO => IsDelegated: '{account?.IsDelegated}'");

            // The SAML key is adopted before authenticating with the authorization code, and the
            // optional password is passed only to this step.
            await _ssoService.AdoptSAMLKey(authorizationCode, password);

            // This path uses ShortRefreshTokenSSOTTL whatever the account's StaySignedIn setting
            // is.
            AuthConfirmation? confirmation = await _authenticationService.AuthenticateWithAuthorizationCode(account.EmailAddress, authorizationCode, _systemConfiguration.CurrentValue.ShortRefreshTokenSSOTTL);

            _logger.LogDebug($"SignInWithSSO => AuthenticateWithAuthorizationCode Finished => AccessToken: '{confirmation?.AccessToken.HasValue}'");
            _logger.LogDebug($"SignInWithSSO => AuthenticateWithAuthorizationCode Finished => RefreshToken: '{confirmation?.RefreshToken.HasValue}'");

            _logger.LogDebug($"SAML key adopted for account with id '{account.AccountId}'. ");

            await _authConfirmationProcessor.Process(account, confirmation!);

            _logger.LogDebug($"Auth confirmation processed for account with id '{account.AccountId}'. ");

            // The SSO attempt is marked as succeeded only after the confirmation is processed; a
            // null SsoState throws here and goes through the catch below.
            account.SsoState!.MarkAsSucceeded();

            _logger.LogDebug($"Marking SSO login attempt as succeeded for account with id '{account.AccountId}'. ");

            if (account.Is2FAStateNotSet)
            {
                await _postSignInProcessor.Process(account);

                _logger.LogDebug($"SignInWithSSO => SignInWithSSO Postprocess Finished => EmailAddress: '{account?.EmailAddress?.Canonical}'");
            }
        }
        catch (Exception e)
        {
            _logger.LogError(e, $"SignInWithSSO Failed => EmailAddress: '{account?.EmailAddress?.Canonical}'");
            throw;
        }
    }

    public async Task VerifyMFACode(IAccount account, MFAOption mfaOption, string code, bool trustDevice)
    {
        // Any exception from VerifyCode propagates before Requires2FA is cleared, so the account
        // still requires 2FA.
        await _mfaService.VerifyCode(mfaOption, code, account.AccessToken);

        account.Requires2FA = false;
        account.UpdateConnectionState();

        if (trustDevice)
        {
            account.Config.TrustedDeviceToken = await _trustedClientService.RetrieveToken(account.AccessToken);
        }

        // Post-processing runs here without the 2FA-state check that the sign-in methods apply.
        await _postSignInProcessor.Process(account);
    }

    public async Task CheckSSOState(IAccount account)
    {
        try
        {
            // Delegated accounts get a mandatory SSO state locally, with no call to the SSO
            // service.
            if (account.IsDelegated)
            {
                account.SsoState = new SSOState(SSOEligibility.Mandatory);
            }
            else
            {
                account.SsoState = await _ssoService.GetState(account.EmailAddress);
            }

            account.UpdateConnectionState();
        }
        catch (Exception e)
        {
            // Any failure, including one from UpdateConnectionState, is rethrown as
            // SSOStateRetrievalException, which is built from the original exception.
            throw new SSOStateRetrievalException(e);
        }
    }

    private TimeSpan GetRefreshTokenLifetime(IAccount account)
    {
        // StaySignedIn selects the long lifetime from Common.Resources. Otherwise the short
        // lifetime is read from the options monitor on each call, so configuration changes apply.
        return account.StaySignedIn
            ? Common.Resources.LongRefreshTokenTTL
            : _systemConfiguration.CurrentValue.ShortRefreshTokenTTL;
    }
}
