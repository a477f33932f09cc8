/*
 * Drives an interactive sign-in as a state machine keyed on the account's LoginState. Each call to
 * Next opens, reuses or closes a dialog for the current stage, and returns that dialog's result
 * read on the UI thread. Two fields carry state between calls. _spinner is the checking dialog
 * shown for user-originated calls. _loginDialog is the dialog for the current interactive stage;
 * it is reused while set and cleared when a flow ends. SSO runs through SSOLogin, which shows the
 * SAML dialog, exchanges the code through SignInService, may ask for a password via
 * SsoConfirmWithPassword, and calls Next again so the updated state picks the next step.
 * Exceptions are logged and turned into false.
 */
using Melvimex.Common.Types;
using Melvimex.Internal.WPF;
using System;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Core.Account.Model.Contracts;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Account.Service;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Webapp;
using AuthenticationException = Melvimex.Core.Authentication.Exception.AuthenticationException;
using SAMLKeyAdoptionException = Melvimex.Core.Authentication.Exception.SAMLKeyAdoptionException;
using SAMLKeyAdoptionErrorReason = Melvimex.Core.Authentication.Exception.SAMLKeyAdoptionErrorReason;

namespace Melvimex.Internal.Account.Manager
{
    public class LoginStateManager : ILoginStateManager
    {
        private readonly IUIController _uiController;
        private readonly ILogger _logger;

        /// <summary>
        /// Assigned only while null, so one checking dialog is reused across calls. Closing it does
        /// not set the field back to null.
        /// </summary>
        private ILoginDialog _spinner;
        /// <summary>
        /// While this is non-null, the MustChangePassword, Requires2FA and RequiresPassword cases
        /// return its result instead of opening another dialog.
        /// </summary>
        private ILoginDialog _loginDialog;
        
        public LoginStateManager(
            IUIController uiController,
            ILogger logger)
        {
            _uiController = uiController;
            _logger = logger;
        }

        #region Methods

        public async Task<bool> Next(IAccount account, bool isUserOriginated = false)
        {
            try
            {
                // A user-originated call closes any dialog left from an earlier stage and forgets
                // it, so the stage cases below open a fresh one.
                if (isUserOriginated)
                {
                    _spinner ??= _uiController.ShowLoginDialog(account, LoginInteractionStage.Checking);

                    if (_loginDialog != null)
                    {
                        _uiController.RunOnUIThread(() => {
                            _loginDialog?.Close();
                        });
                    }

                    _loginDialog = null;
                }

                switch (account.LoginState)
                {
                    // Start login flow
                    case LoginState.AuthenticateWithSSO:
                        return await SSOLogin(account, isUserOriginated);

                    case LoginState.MustChangePassword:

                        // An open stage dialog is reused: its current result is returned and no
                        // second dialog appears.
                        if (_loginDialog != null)
                        {
                            return _uiController.RunOnUIThread(()=> _loginDialog?.DialogResult == true);
			            }

                        // The spinner is closed before the stage dialog opens, so the two are not
                        // shown together.
                        _uiController.RunOnUIThread(() =>
                        {
                            _spinner?.Close();
                        });

                        _loginDialog = _uiController.ShowLoginDialog(account, LoginInteractionStage.PasswordChange);
                        // Gives true only when DialogResult is exactly true; false or null both
                        // give false.
                        return _uiController.RunOnUIThread(()=> _loginDialog?.DialogResult == true);

                    case LoginState.Requires2FASetup:

                        // While setup is already running, the existing dialog's result is
                        // returned. If _loginDialog is null, the null-conditional makes this
                        // false.
                        if (account.Is2FASetupInProgress)
                        {
                            return _uiController.RunOnUIThread(() => _loginDialog?.DialogResult == true);
                        }

                        // Non-user calls reset the setup state and report true, so nothing is
                        // opened in the browser and no dialog is shown.
                        if (!isUserOriginated)
                        {
                            account.Reset2FASetupState();
                            return true;
                        }

                        // Set before the web app and dialog open, so a later call for this account
                        // takes the in-progress branch above.
                        account.Is2FASetupInProgress = true;
                        Open2FASetupInWebApp(account);
                        _loginDialog = _uiController.ShowLoginDialog(account, LoginInteractionStage.WaitForMFA);

                        return _uiController.RunOnUIThread(()=> _loginDialog.DialogResult == true);
                    
                    case LoginState.Requires2FA:

                        if (_loginDialog != null)
                        {
                            return _uiController.RunOnUIThread(() => _loginDialog?.DialogResult == true);
                        }

                        _uiController.RunOnUIThread(() =>
                        {
                            _spinner?.Close();
                        });

                        _loginDialog = _uiController.ShowLoginDialog(account, LoginInteractionStage.MFACode);
                        return _uiController.RunOnUIThread(()=> _loginDialog?.DialogResult == true);

                    case LoginState.RequiresPassword:
                        
                        // Non-user calls never open a password prompt. With no dialog open, they
                        // get false.
                        if (_loginDialog != null || !isUserOriginated)
                        {
                            return _uiController.RunOnUIThread(() => _loginDialog?.DialogResult == true);
                        }

                        _uiController.RunOnUIThread(() =>
                        {
                            _spinner?.Close();
                        });

                        _loginDialog = _uiController.ShowLoginDialog(account, LoginInteractionStage.Password);
                        return _uiController.RunOnUIThread(()=> _loginDialog?.DialogResult == true);

                    // Finish login flow
                    case LoginState.LoggedIn:
                    {
                        ((account as IMelvimexAccount)!).Profile.LoadProfile();
                        
                        MelvimexCore.Get<ILogger>().LogMessage($"Account {account.AccountId} with email {account.EmailAddress.Canonical} signed in.", ELogLevel.Info);
                        _uiController.RunOnUIThread(() =>
                        {
                            _spinner?.Close();
                        });

                        // Clearing the stage dialog lets the next flow start with a fresh one.
                        _loginDialog = null;
                        return true;
                    }

                    // Sign in not done
                    default:
                    {
                        // Any state not handled above ends the flow as failed: the spinner closes,
                        // the dialog is forgotten, and the result is false.
                        MelvimexCore.Get<ILogger>().LogMessage($"Account {account.AccountId} with email {account.EmailAddress.Canonical} could NOT be signed in!", ELogLevel.Info);
                        _uiController.RunOnUIThread(() =>
                        {
                            _spinner?.Close();
                        });

                        _loginDialog = null;
                        return false;
                    }
                };
            }
            catch (Exception exception)
            {
                _logger.LogException(exception);
            }

            // Reached only after an exception was caught and logged.
            return false;
        }

        /// <summary>
        /// Makes one SSO attempt, then hands control back to Next, whose outcome depends on the
        /// state that the sign-in service or the failure mark left on the account. The exception is
        /// the RequiresConfirmation path, which returns the password step's result directly.
        /// </summary>
        private async Task<bool> SSOLogin(IAccount account, bool isUserOriginated)
        {
            MelvimexCore.Get<ILogger>().LogMessage($"Account {account.AccountId} with email {account.EmailAddress.Canonical} requires SSO. SSO login in progress: {account.SsoState.IsInProgress}", ELogLevel.Info);

            // Abort when SSO state is already in progress
            if (account.SsoState.IsInProgress)
            {
                // Prevents a second SAML dialog while an attempt is running; the caller gets
                // false.
                return false;
            }

            // Start SSO
            MelvimexCore.Get<ILogger>().LogMessage($"Account {account.AccountId} with email {account.EmailAddress.Canonical} signing in with SSO", ELogLevel.Info);

            // Check abort conditions
            if (account.SsoState.HasFailed && account.SsoState.IsForced)
            {
                // A forced SSO that has already failed shows the failure dialog instead of
                // retrying, and the user's answer becomes the result.
                return _uiController.RunOnUIThread(()=> 
                                                   _uiController.ShowLoginDialog(account, LoginInteractionStage.SSOFailed).DialogResult == true);
            }

            // Marked before the SAML dialog is awaited, so a call arriving meanwhile stops at the
            // in-progress check above.
            account.SsoState.MarkAsInProgress();

            var authorizationCode = await _uiController.ShowSamlDialog(account);

            // A blank code, for example from a dismissed dialog, is recorded as a failure before
            // Next is called again.
            if (string.IsNullOrWhiteSpace(authorizationCode))
            {
                MelvimexCore.Get<ILogger>().LogMessage("SAML key to adopt is empty. Marking SSO login attempt as failed for account with id '" + account.AccountId + "'. ", ELogLevel.Info);
                
                account.SsoState.MarkAsFailed();
                return await Next(account, isUserOriginated);
            }
            else
            {
                MelvimexCore.Get<ILogger>().LogMessage("SAML key to adopt retrieved for account with id " + account.AccountId + ". ", ELogLevel.Info);
            }

            try
            {
                await MelvimexCore.Get<SignInService>().SignInWithSSO(account, authorizationCode);
            }
            catch (SAMLKeyAdoptionException exception)
            {
                // Only RequiresConfirmation leads to the password step. Every other reason marks
                // the attempt failed and falls through to Next.
                if (exception.Reason == SAMLKeyAdoptionErrorReason.RequiresConfirmation)
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"SAML key adoption failed with reason: {exception.Reason}. Trying to login with password for account with id '{account.AccountId}'.", ELogLevel.Info);
                    return await SsoConfirmWithPassword(account, authorizationCode);
                }
                else
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"SAML key adoption failed with reason: {exception.Reason}. Marking SSO login attempt as failed for account with id '{account.AccountId}'.", ELogLevel.Info);
                    account.SsoState.MarkAsFailed();
                }
            }
            catch (AuthenticationException exception)
            {
                MelvimexCore.Get<ILogger>().LogMessage($"SSO authentication failed with reason: {exception.Reason}. Marking SSO login attempt as failed for account with id '{account.AccountId}'.", ELogLevel.Info);
                account.SsoState.MarkAsFailed();
            }

            return await Next(account, isUserOriginated);
        }

        /// <summary>
        /// Asks for a password to confirm the SAML code. A blank password marks the attempt failed
        /// and returns false. A repeated RequiresConfirmation prompts again with the same code.
        /// Other failures mark the attempt failed but still return true.
        /// </summary>
        private async Task<bool> SsoConfirmWithPassword(IAccount account, string authorizationCode)
        {
            var password = await _uiController.ShowSamlPasswordDialog(account);

            if (string.IsNullOrWhiteSpace(password))
            {
                MelvimexCore.Get<ILogger>().LogMessage("Password is empty. Marking SSO login attempt as failed for account with id '" + account.AccountId + "'.", ELogLevel.Info);

                account.SsoState.MarkAsFailed();
                return false;
            }
            else
            {
                try
                {
                    await MelvimexCore.Get<SignInService>().SignInWithSSO(account, authorizationCode, password);
                }
                catch (SAMLKeyAdoptionException exception) when (exception.Reason == SAMLKeyAdoptionErrorReason.RequiresConfirmation)
                {
                    // Prompts again with the same code. The repetition ends only when the user
                    // leaves the password blank or the exchange ends in some other way.
                    return await SsoConfirmWithPassword(account, authorizationCode);
                }
                catch (SAMLKeyAdoptionException exception)
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"SAML key adoption failed with reason: {exception.Reason}. Trying to login with password for account with id '{account.AccountId}'.", ELogLevel.Info);
                    account.SsoState.MarkAsFailed();
                }
                catch (AuthenticationException exception)
                {
                    MelvimexCore.Get<ILogger>().LogMessage($"SSO authentication failed with reason: {exception.Reason}. Marking SSO login attempt as failed for account with id '{account.AccountId}'.", ELogLevel.Info);
                    account.SsoState.MarkAsFailed();
                }
            }

            // Returned after a successful sign-in and after a recorded failure alike.
            return true;
        }

        private void Open2FASetupInWebApp(IAccount account)
        {
            CallWrapper.WrapCall(() =>
            {
                MelvimexCore.Get<WebappLauncher>().OpenSecuritySettings(account);
            });
        }

        #endregion
    }
}
