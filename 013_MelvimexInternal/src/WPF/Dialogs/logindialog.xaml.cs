/*
 * A WPF login dialog that moves one account through password sign-in, password change, SSO retry
 * and multi-factor code entry. Each successful step asks ILoginStateManager.Next for the account's
 * next step and uses its answer as the DialogResult. SwitchLoginState turns a login stage into the
 * visible tab through LoginSelection; for the MFA code stage it loads the account's MFA options
 * and selects one. The Id in _selectedMFA links the option chosen in SelectMFA to later code entry
 * and resends, and _lastResend limits how often a code can be resent. StartWaiting and StopWaiting
 * disable the window around each awaited service call and must always be paired.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.Account.Model.Contracts;
using Melvimex.Core.Account.Service;
using Melvimex.Core.Authentication.Exception;
using Melvimex.Core.Authentication.Model;
using Melvimex.Core.Authentication.Service.Contracts;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Account.Service;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Webapp;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;


namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class LoginDialog : MelvimexDialogBase, ILoginDialog
    {
        public NotifyWrapper<bool> CanResend { get; }
        public NotifyWrapper<string> CreatePassword { get; }
        public NotifyWrapper<string> CreatePasswordAgain { get; }
        public NotifyWrapper<bool> IsMFASetupFinished { get; }
        public NotifyWrapper<ELoginTabSelection> LoginSelection { get; }
        public NotifyWrapper<string> MFACodeData { get; }
        /// <summary>
        /// Cleared and refilled by LoadMFAOptions on every load. Entries are matched against
        /// _selectedMFA by Id, or picked through their IsSelected flag.
        /// </summary>
        public ObservableCollection<SelectableMFAOption> MFASelections { get; }
        public NotifyWrapper<bool> Multiple2FA { get; }
        public WrapperBase<MelvimexPhoneValidation> PhoneValidator { get; }
        public NotifyWrapper<bool> RememberMe { get; }
        public NotifyWrapper<string> SelectedMFALabel { get; }
        public NotifyWrapper<string> SelectedMFAPlaceholder { get; }
        public NotifyWrapper<bool> TrustDevice { get; }
        public NotifyWrapper<string> UserName { get; }

        private readonly IMelvimexAccount _account;
        /// <summary>
        /// Set when an option is selected and after each resend attempt; Resend_Button_Click
        /// ignores clicks within 10 seconds of it.
        /// </summary>
        private DateTime _lastResend;
        /// <summary>
        /// Id of the option last passed to SelectMFA and null until then. Code entry and resend
        /// look the option up in MFASelections by this Id.
        /// </summary>
        private string _selectedMFA;

        /// <summary>
        /// Chains to the main constructor with no replacement window.
        /// </summary>
        public LoginDialog(IMelvimexAccount account) : this(account, null)
        {
        }

        public LoginDialog(IMelvimexAccount account, Window replacement) : base(replacement)
        {
            // Any exception during construction is logged against the account instead of thrown,
            // so the caller still receives the dialog object.
            try
            {
                MFASelections = new ObservableCollection<SelectableMFAOption>();

                UserName = new NotifyWrapper<string>(Dispatcher);
                RememberMe = new NotifyWrapper<bool>(Dispatcher);
                TrustDevice = new NotifyWrapper<bool>(Dispatcher);
                Multiple2FA = new NotifyWrapper<bool>(Dispatcher);
                SelectedMFALabel = new NotifyWrapper<string>(Dispatcher);
                SelectedMFAPlaceholder = new NotifyWrapper<string>(Dispatcher);
                LoginSelection = new NotifyWrapper<ELoginTabSelection>(Dispatcher);
                CanResend = new NotifyWrapper<bool>(Dispatcher);
                MFACodeData = new NotifyWrapper<string>(Dispatcher);
                CreatePassword = new NotifyWrapper<string>(Dispatcher);
                CreatePasswordAgain = new NotifyWrapper<string>(Dispatcher);
                PhoneValidator = new WrapperBase<MelvimexPhoneValidation>(Dispatcher);
                IsMFASetupFinished = new NotifyWrapper<bool>(Dispatcher);

                // The first checker scores the new password; the second compares the repeated
                // entry with CreatePassword.Value.
                CreatePassword.AsyncErrorChecker = CheckPassword;
                CreatePasswordAgain.AsyncErrorChecker = CheckPasswordAgain;

                // Every change to the entered MFA code reruns the digit and length validation in
                // MFACodeData_PropertyChanged.
                MFACodeData.PropertyChanged += MFACodeData_PropertyChanged;

                // PasswordInput and MFACode are elements created here, so the FocusThis calls
                // below must come after InitializeComponent.
                InitializeComponent();
                InitBase();

                BringToFront(false);
                BringToCenter();

                // Each input takes keyboard focus when its visibility changes, for example when
                // its tab is shown.
                FocusThis(PasswordInput);
                FocusThis(MFACode);

                _account = account;
                if (_account is not null)
                {
                    // PhoneValidator.Item is set only when the account's validator is a
                    // MelvimexPhoneValidation; with any other result, or a null account, it stays
                    // unset.
                    if (_account.GetPhoneValidator() is MelvimexPhoneValidation phoneValidation)
                    {
                        PhoneValidator.Item = phoneValidation;
                    }
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e, ELogLevel.Error, account);
            }

        }

        protected override void OnFirstShown()
        {
            // Copies the account's saved choices into the bound fields on first display; this
            // dereferences _account, so a null account fails here.
            RememberMe.Value = _account.StaySignedIn;
            TrustDevice.Value = _account.TrustDevice;
            UserName.Value = _account.Username;
            base.OnFirstShown();
        }

        /// <summary>
        /// Returns null for a password the score service marks valid, and a localized hint
        /// otherwise.
        /// </summary>
        private static async Task<string> CheckPassword(string value)
        {
            PasswordScore result = await MelvimexCore.Get<IPasswordScoreService>().GetPasswordScore(value);

            if (result.IsValid)
            {
                return null;
            }

            return ResourceProvider.GetString("melvimexLoginBetterPassword_Text");
        }

        private async void ChangePassword_Button_Click(object sender, RoutedEventArgs e)
        {
            // Mismatched entries do nothing here; the repeat field's checker reports the mismatch.
            if (CreatePassword.Value != CreatePasswordAgain.Value)
            {
                return;
            }

            await WithDisabledInput(async () =>
            {
                try
                {
                    // The order matters: change the password, sign in with the new one, then ask
                    // the state manager for the next step. A PasswordChangeException is logged at
                    // Info, an AuthenticationException is swallowed, and in both cases the dialog
                    // stays open with input re-enabled.
                    await MelvimexCore.Get<ChangePasswordService>().ChangePassword(_account, OldPassword.Password, CreatePassword.Value);

                    await MelvimexCore.Get<SignInService>().SignInWithPassword(_account, CreatePassword.Value);

                    bool result = await MelvimexCore.Get<ILoginStateManager>().Next(_account, true);

                    DialogResult = result;
                }
                catch (PasswordChangeException ex)
                {
                    MelvimexCore.Get<ILogger>().LogMessage(ex.Message, ELogLevel.Info);
                }
                catch (AuthenticationException)
                {

                }
            });
        }

        private async Task<string> CheckPasswordAgain(string value)
        {
            // A synchronous comparison wrapped in a task to fit the async checker signature. For
            // example, "abc" against "abd" gives the repeat-password message, and matching values
            // give null.
            string result = await Task.FromResult(value == CreatePassword.Value ? null : ResourceProvider.GetString("melvimexLoginRepeatPassword_Text"));

            return result;
        }

        private async void Try_Again_SSO_Click(object sender, RoutedEventArgs e)
        {
            // Clears the account's SSO state before asking the state manager for the next step.
            _account.SsoState.Reset();

            bool result = await MelvimexCore.Get<ILoginStateManager>().Next(_account, true);

            DialogResult = result;
        }

        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focus is set three ways: on the element itself, as keyboard focus, and as the
            // focused element of this window's focus scope.
            if (sender is UIElement element)
            {
                element.Focus();
                Keyboard.Focus(element);
                FocusManager.SetFocusedElement(this, element);
            }
        }

        private async void EnterCode_Button_Click(object sender, RoutedEventArgs e)
        {
            // Disables the window and hides any failure message left from the previous attempt
            // before the option lookup.
            StartWaiting();

            SecondPasswordFailed.Visibility = Visibility.Hidden;

            // FirstOrDefault yields null if no option matches _selectedMFA; StartWaiting already
            // ran, so the early return must undo it.
            SelectableMFAOption selection = MFASelections.FirstOrDefault(s => s.Id == _selectedMFA);
            if (selection == null)
            {
                StopWaiting();
                return;
            }
            try
            {
                // The code is checked against the selected option, with TrustDevice passed along.
                // Only after verification succeeds does the state manager pick the next step.
                await MelvimexCore.Get<SignInService>().VerifyMFACode(_account, selection, MFACode.Text, TrustDevice.Value);

                bool result = await MelvimexCore.Get<ILoginStateManager>().Next(_account, true);

                // WPF throws InvalidOperationException when DialogResult is set on a window not
                // shown as a dialog; that case is logged so StopWaiting still runs.
                try
                {
                    DialogResult = result;
                }
                catch (InvalidOperationException ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error, _account);
                }
            }
            catch (MFACodeVerificationException)
            {
                SecondPasswordFailed.Visibility = Visibility.Visible;
                MFACode.Text = string.Empty;
            }
            catch (TrustedClientTokenRetrievalException)
            {
                SecondPasswordFailed.Visibility = Visibility.Visible;
                MFACode.Text = string.Empty;
            }
            finally
            {
                StopWaiting();
            }
        }

        private void FocusThis(UIElement element)
        {
            element.IsVisibleChanged += Element_IsVisibleChanged;
        }

        private void ForgotPW_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            MelvimexCore.Get<WebappLauncher>().OpenForgotPassword(_account.Username);
        }

        private async void Login_Button_Click(object sender, RoutedEventArgs e)
        {
            // Every failure label is hidden first, so only the one matching this attempt ends up
            // visible.
            StartWaiting();

            LoginPasswordFailed.Visibility = Visibility.Hidden;
            LoginPasswordFailedSuspended.Visibility = Visibility.Hidden;
            LoginPasswordFailedRetrictedIp.Visibility = Visibility.Hidden;
            LoginPasswordFailedConnectionProblem.Visibility = Visibility.Hidden;
            ExplicitLogoutExplanation.Visibility = Visibility.Hidden;

            // The remember-me choice is stored on the account before sign-in starts, whether or
            // not sign-in succeeds.
            _account.StaySignedIn = RememberMe.Value;

            try
            {
                await MelvimexCore.Get<SignInService>().SignInWithPassword(_account, PasswordInput.Password);

                bool result = await MelvimexCore.Get<ILoginStateManager>().Next(_account, true);

                DialogResult = result;
            }
            catch (AuthenticationException ex) when (ex.Reason == AuthenticationErrorReason.WrongPassword || ex.Reason == AuthenticationErrorReason.TooManyAttempts)
            {
                LoginPasswordFailed.Visibility = Visibility.Visible;
            }
            catch (AuthenticationException ex) when(ex.Reason == AuthenticationErrorReason.Suspended)
            {
                LoginPasswordFailedSuspended.Visibility = Visibility.Visible;
            }
            catch (AuthenticationException ex) when(ex.Reason == AuthenticationErrorReason.RestrictedIp)
            {
                LoginPasswordFailedRetrictedIp.Visibility = Visibility.Visible;
            }
            catch (AuthenticationException ex) when(ex.Reason == AuthenticationErrorReason.Unknown )
            {
                LoginPasswordFailedConnectionProblem.Visibility = Visibility.Visible;
            }
            catch (AuthenticationException ex) when(ex.Reason == AuthenticationErrorReason.ConnectionProblem )
            {
                LoginPasswordFailedConnectionProblem.Visibility = Visibility.Visible;
            }
            catch (Exception e2)
            {
                MelvimexCore.Get<ILogger>().LogException(e2, ELogLevel.Error, _account);
            }
            finally
            {
                // The password box is emptied after every attempt, whether it succeeded or failed.
                PasswordInput.Password = string.Empty;
                StopWaiting();
            }
        }


        /// <summary>
        /// Unlike Close_Button_Click, this close path records an explicit logout for the account
        /// and resets its 2FA setup state before closing.
        /// </summary>
        protected override void Close_Click(object sender, RoutedEventArgs e)
        {
            MelvimexCore.Get<IExplicitLogoutManager>().AddOrUpdateExplicitLogoutStatus(_account, true);
            _account.Reset2FASetupState();
            Close();
        }

        private void MFACodeData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // An empty value clears errors. Any non-digit gives the letters message; otherwise
            // fewer than 6 digits gives the length message. For example, "12a" and "1234" are
            // flagged, while "123456" and longer digit strings clear.
            if (MFACodeData.Value.Length > 0)
            {
                if (MFACodeData.Value.Any(c => !"0123456789".Contains(c)))
                {
                    MFACodeData.SetErrors(new List<string> { ResourceProvider.GetString("melvimexLoginDialogValidationLetters_Text") });
                }
                else if (MFACodeData.Value.Length < 6)
                {
                    MFACodeData.SetErrors(new List<string> { ResourceProvider.GetString("melvimexLoginDialogValidationNumbers_Text") });
                }
                else
                {
                    MFACodeData.ClearErrors();
                }
            }
            else
            {
                MFACodeData.ClearErrors();
            }
        }

        private async void OtherVerification_Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The option list opens only when the account requires 2FA.
            if (_account.Requires2FA)
            {
                await OpenMFASelection();
            }
        }

        private async void Resend_Button_Click(object sender, RoutedEventArgs e)
        {
            // Clicks within 10 seconds of the last selection or resend are ignored. For example, a
            // click 5 seconds after SelectMFA does nothing, while one 11 seconds later sends.
            if (DateTime.Now - _lastResend <= TimeSpan.FromSeconds(10))
            {
                // prevent multi-fire
                return;
            }

            try
            {
                await MelvimexCore.Get<IMFAInteractionService>().SendCode(MFASelections.First(s => s.Id == _selectedMFA), _account.AccessToken);
            }
            catch (MFACodeSendException ex)
            {
                MelvimexCore.Get<ILogger>().LogMessage(ex.Message, ELogLevel.Info);
            }

            // Updated after the send even when MFACodeSendException was caught and logged, so a
            // failed send also starts the 10-second wait.
            _lastResend = DateTime.Now;
        }

        /// <summary>
        /// Tells the server which option was chosen. If that fails, the error is logged and the
        /// dialog still moves to the code tab for that option.
        /// </summary>
        private async Task SelectMFA(MFAOption mfaOption)
        {
            try
            {
                await MelvimexCore.Get<IMFAInteractionService>().SelectMFAOption(mfaOption, _account.AccessToken);
            }
            catch (MFAOptionSelectionException ex)
            {
                MelvimexCore.Get<ILogger>().LogMessage(ex.Message, ELogLevel.Info);
            }

            // Resetting the resend clock here means a code cannot be resent until 10 seconds after
            // selection.
            _lastResend = DateTime.Now;
            _selectedMFA = mfaOption.Id;
            SelectedMFALabel.Value = mfaOption.Label;
            SelectedMFAPlaceholder.Value = mfaOption.Placeholder;
            LoginSelection.Value = ELoginTabSelection.MFACode;
            // The resend control follows the option's ability to receive a code.
            CanResend.Value = mfaOption.CanReceiveCode;
        }

        private async void SelectMFA_Button_Click(object sender, RoutedEventArgs e)
        {
            StartWaiting();

            // The option comes from the IsSelected flag set in the selection list, not from
            // _selectedMFA.
            SelectableMFAOption selection = MFASelections.FirstOrDefault(s => s.IsSelected);
            if (selection == null)
            {
                // user didn't select an option
                StopWaiting();
                return;
            }

            try
            {
                await SelectMFA(selection);

            }
            finally
            {
                StopWaiting();
            }
        }

        /// <summary>
        /// Used for the MFA code stage: loads the options, then selects the preferred one. An empty
        /// or failed load is caught and logged, leaving the current tab unchanged.
        /// </summary>
        private async Task SetMFA()
        {
            StartWaiting();

            try
            {
                await LoadMFAOptions();

                await SelectPreferredMFAOption();
            }
            catch (MFAOptionsRetrievalException ex)
            {
                MelvimexCore.Get<ILogger>().LogMessage(ex.Message, ELogLevel.Info, _account);
            }
            finally
            {
                StopWaiting();
            }
        }

        /// <summary>
        /// Reloads the options. With a single option, or when the earlier choice is no longer in
        /// the list, the preferred option is selected directly. Otherwise the earlier choice is
        /// marked and the selection tab is shown.
        /// </summary>
        private async Task OpenMFASelection()
        {
            StartWaiting();

            try
            {
                await LoadMFAOptions();

                SelectableMFAOption alreadySelected = MFASelections.FirstOrDefault(s => s.Id == _selectedMFA);
                if (MFASelections.Count == 1 || alreadySelected is null)
                {
                    // Use preferred
                    await SelectPreferredMFAOption();
                }
                else
                {
                    alreadySelected.IsSelected = true;
                    LoginSelection.Value = ELoginTabSelection.MFASelection;
                }
            }
            catch (MFAOptionsRetrievalException ex)
            {
                MelvimexCore.Get<ILogger>().LogMessage(ex.Message, ELogLevel.Info, _account);
            }
            finally
            {
                StopWaiting();
            }
        }

        private async Task LoadMFAOptions()
        {
            // Clears the previous code and list first, so stale entries never mix with the new
            // load.
            MFACodeData.Value = string.Empty;

            MFASelections.Clear();

            Dictionary<string, MFAOption> mfaOptions = await MelvimexCore.Get<IMFAInteractionService>().GetMFAOptions(_account.AccessToken);

            // An empty option set becomes MFAOptionsRetrievalException, which SetMFA and
            // OpenMFASelection catch and log.
            if (mfaOptions.Count == 0)
            {
                throw new MFAOptionsRetrievalException(MFACodeRetrievalReason.Empty);
            }

            // True only for two or more options.
            Multiple2FA.Value = mfaOptions.Count > 1;
            mfaOptions.Map(o => MFASelections.Add(SelectableMFAOption.FromMFAOption(o.Value)));
        }

        private async Task SelectPreferredMFAOption()
        {
            // Prefers the first option that can receive a code, and falls back to the first option
            // overall. For example, with options A (CanReceiveCode false) and B (true), B is
            // selected. Both branches mark the choice and pass it to SelectMFA.
            SelectableMFAOption selection = MFASelections.FirstOrDefault(i => i.CanReceiveCode);
            if (selection is null)
            {
                selection = MFASelections.First();
                selection.IsSelected = true;
                await SelectMFA(selection);
            }
            else
            {
                selection.IsSelected = true;
                await SelectMFA(selection);
            }
        }

        private async void Setup_2FA_Continue_Button_Click(object sender, RoutedEventArgs e)
        {
            // Clears the 2FA setup state and moves to the next step, then closes the dialog
            // whatever Next returns.
            _account.Reset2FASetupState();
            await MelvimexCore.Get<ILoginStateManager>().Next(_account, true);
            Close();
        }

        private async void Open_2FA_Setup_In_Web_App_Click(object sender, RoutedEventArgs e)
        {
            // Flags the account as needing 2FA setup before asking for the next step; the dialog
            // stays open.
            _account.Requires2FASetup = true;

            await MelvimexCore.Get<ILoginStateManager>().Next(_account, true);
        }

        public async Task SwitchLoginState(IAccount account, LoginInteractionStage accountLoginStage)
        {
            // Each listed stage maps to the tab of the same name, and any other stage leaves the
            // tab unchanged. MFACode is the exception: its tab is set inside SelectMFA after the
            // options load.
            switch (accountLoginStage)
            {
                case LoginInteractionStage.Checking:
                    LoginSelection.Value = ELoginTabSelection.Checking;
                    break;
                case LoginInteractionStage.SSOFailed:
                    LoginSelection.Value = ELoginTabSelection.SSOFailed;
                    break;
                case LoginInteractionStage.PasswordChange:
                    LoginSelection.Value = ELoginTabSelection.PasswordChange;
                    break;
                case LoginInteractionStage.WaitForMFA:
                    LoginSelection.Value = ELoginTabSelection.WaitForMFA;
                    break;
                case LoginInteractionStage.MFACode:
                    await SetMFA();
                    break;
                case LoginInteractionStage.Password:
                    LoginSelection.Value = ELoginTabSelection.Password;
                    break;
            }
        }

        /// <summary>
        /// StopWaiting runs in finally, so the window is re-enabled even when the work throws.
        /// </summary>
        private async Task WithDisabledInput(Func<Task> work)
        {
            try
            {
                StartWaiting();
                await work();
            }
            finally
            {
                StopWaiting();
            }
        }

        private void StartWaiting()
        {
            // Mouse.OverrideCursor applies to the whole application, so each StartWaiting needs a
            // matching StopWaiting to restore the window and cursor.
            IsEnabled = false;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void StopWaiting()
        {
            IsEnabled = true;
            Mouse.OverrideCursor = null;
        }
    }
}
