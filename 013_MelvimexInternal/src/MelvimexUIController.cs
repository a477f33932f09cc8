/*
 * Builds and shows every prompt the add-in needs and hands the user's answer back to the caller.
 * The prompts are native WinForms message boxes, the add-in's own WPF MessageBox and input box,
 * file and folder pickers, wizards and toasts. Nearly every method wraps its body in OnUIThread,
 * so the dialog is built and shown on the UI thread and the caller gets the mapped result once the
 * dialog closes. The busy-decrypting toast and the attachment progress dialog go through
 * OnMelvimexUIThread with a false second argument instead. Most WPF windows are shown through
 * ShowDialogWithParent, which attaches the mail client's window as owner and logs any exception.
 * Native boxes take their owner from GetParent(), and all visible text comes from ResourceProvider
 * keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Core.Account.Model.Contracts;
using Melvimex.Core.Config;
using Melvimex.Internal.Account.Model;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Internal.WPF.Dialogs;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;
using Melvimex.Presentation.Dialog;

namespace Melvimex.Internal
{
    /// <summary>
    /// Shows the add-in's dialogs, message boxes, file pickers, wizards and toasts on the UI
    /// thread, owned by the mail client's window where it can. It also raises the signing-pane and
    /// reading-pane events. Each Show* method marshals its work through OnUIThread or
    /// OnMelvimexUIThread, so callers on any thread get the dialog result back synchronously.
    /// </summary>
    public class MelvimexUIController : MelvimexUIControllerBase, IUIController, IInitializable
    {
        /// <summary>
        /// Raised only by ToggleMelvimexSignPane, after the signing-enabled check passes and
        /// CanToggleSignPane has been set. The args carry the nullable Enable value exactly as the
        /// caller passed it.
        /// </summary>
        public event EventHandler<ToggleEventArgs> MelvimexSignPaneToggle;
        /// <summary>
        /// Raised only by ShowReadingPane, with EventArgs.Empty. Subscribers get no data beyond the
        /// sender.
        /// </summary>
        public event EventHandler<EventArgs> ShowReadingPaneButtonClicked;

        public GeneralUtils.WindowPosition CurrentWindowCenter { get; set; }

        /// <summary>
        /// ToggleMelvimexSignPane sets this to true on the controller resolved from MelvimexCore.
        /// No method in this class sets it back to false.
        /// </summary>
        public bool CanToggleSignPane { get; set; }

        [Obsolete(
            "Use IApplicationHost.Run<TService>(s => s.Work(), o => o.RunOnUIThread = true) to invoke work. This " +
            "uses the Melvimex.Windows.Threading.ThreadingMiddleware.")]
        public void RunOnUIThread(Action work)
        {
            // Forwards straight to the base-class helper, so threading behaviour is exactly that
            // of OnUIThread.
            OnUIThread(work);
        }

        [Obsolete(
            "Use IApplicationHost.Run<TService, TResponse>(s => s.Work(), o => o.RunOnUIThread = true) to invoke work. " +
            "This uses the Melvimex.Windows.Threading.ThreadingMiddleware.")]
        public TResult RunOnUIThread<TResult>(Func<TResult> work)
        {
            // The value computed by work on the UI thread is passed back to the caller unchanged.
            return OnUIThread(work);
        }

        public void ShowSignOverviewDialog(object account)
        {

            // The cast runs once on the calling thread, and the lambda captures its result. A
            // logged-out account never reaches the overview provider.
            var account1 = account as IAccount;
            OnUIThread(() =>
            {
                // A logged-out account gets only a native warning box, and the method returns
                // before any overview dialog is requested or built.
                if (!account1.IsLoggedIn)
                {
                    System.Windows.Forms.MessageBox.Show(GetParent(),
                        ResourceProvider.GetString("melvimexSign_SignOverviewRequiresLogin_Caption"),
                        ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }


                // The provider is resolved from MelvimexCore on every call rather than cached. The
                // window it returns is shown modally with the mail client as owner.
                var signOverviewWindow =
                    MelvimexCore.Get<ISignOverviewDialogProvider>().GetSignOverviewDialog(account as IAccount);
                ShowDialogWithParent(signOverviewWindow);
            });
        }

        public void ShowAccessRightChallange(object access)
        {
            OnUIThread(() =>
            {
                // The argument is cast with as, so a value of any other type reaches the dialog
                // constructor as null.
                var window = new AccessRightChallengeDialog(access as MelvimexIncomingAccess);
                ShowDialogWithParent(window);
            });
        }

        public void ShowAccountOverviewDialog(object currentAccount, bool addNewAccount, bool isFirstTime)
        {
            OnUIThread(() =>
            {
                // isFirstTime goes into the constructor. The current account and the addNewAccount
                // flag are applied afterwards but before the dialog is shown, so the dialog opens
                // in that state.
                var dialog = new AccountManagementDialog(isFirstTime);
                dialog.SetCurrentAccount(currentAccount as IMelvimexAccount, addNewAccount);
                ShowDialogWithParent(dialog);
            });
        }

        public void ShowAccountSuspendedMessage(string emailAddress)
        {
            // A fixed localized caption with an exclamation icon. The box blocks until the user
            // presses OK.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUISuspendedAccount_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public void ShowAlert(string message, bool isSuccess)
        {
            // isSuccess only picks the icon, Information when true and Error when false. The
            // caller receives nothing back, because the method is void.
            OnUIThread(() =>
            {
                // A single button, Close, at index 0.
                var extraButtons = new List<string> { ResourceProvider.GetString("melvimexDialogClose_Caption") };
                var dialog = new Internal.WPF.Dialogs.MessageBox(
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"), message,
                    isSuccess
                        ? Internal.WPF.Dialogs.EMessageBoxIcon.Information
                        : Internal.WPF.Dialogs.EMessageBoxIcon.Error, extraButtons);

                ShowDialogWithParent(dialog);
                return dialog.SelectedButton == 1;
            });
        }

        public bool ShowAlertForDisabled(string message, bool updateAvailable)
        {
            return OnUIThread(() =>
            {
                // Close is always at index 0. Update is added at index 1 only when updateAvailable
                // is true.
                var extraButtons = new List<string> { ResourceProvider.GetString("melvimexDialogClose_Caption") };
                if (updateAvailable) extraButtons.Add(ResourceProvider.GetString("melvimexDialogUpdate_Caption"));

                var dialog = new Internal.WPF.Dialogs.MessageBox(
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"), message,
                    Internal.WPF.Dialogs.EMessageBoxIcon.Error, extraButtons);
                ShowDialogWithParent(dialog);
                // True only when button 1, Update, was chosen. With updateAvailable false the list
                // holds only Close, so no button 1 exists to pick.
                return dialog.SelectedButton == 1;
            });
        }

        public void ShowAlertForIncompatibleAPI()
        {
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIIncompatibleAPI_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        /// <summary>
        /// Does nothing unless incomingMessage is an IMelvimexIncomingMessage. showDialog true
        /// opens, or brings forward, the single decrypting toast for this type. False closes it.
        /// Any exception, including one from locating the current window, is logged and swallowed.
        /// </summary>
        public void ShowBusyDecryptingToast(bool showDialog, object incomingMessage, int attachedFileCount = 0)
        {
            if (incomingMessage is IMelvimexIncomingMessage messageCast)
                try
                {
                    // The current window's handle and screen position are read on the calling
                    // thread before marshalling. The toast is therefore placed relative to the
                    // mail window that was active at the time of the call.
                    var handle = MelvimexCore.Get<IPluginCaller>().GetCurrentWindow()
                        .Handle;
                    var position = GeneralUtils.GetLocationOfWindow(handle);
                    OnMelvimexUIThread(() =>
                    {
                        if (showDialog)
                        {
                            // The message, the attachment count and the captured position are
                            // passed in this order to ToastSingleton to create the toast.
                            object[] parameters = { messageCast, attachedFileCount, position };
                            var dialogWindow = ToastSingleton<Window>.GetInstanceOfDialogBase(
                                typeof(DecryptMailToast), parameters);
                            // The toast is raised to the foreground whether it was just created or
                            // already existed. It is then passed to ShowDialogWithParent with the
                            // default modal setting.
                            ToastSingleton<Window>.BringDialogBaseToForeground(typeof(DecryptMailToast));
                            ShowDialogWithParent(dialogWindow);
                        }
                        else
                        {
                            // Closing goes by type only, so whichever DecryptMailToast is open is
                            // closed, whatever message it was opened for.
                            ToastSingleton<Window>.CloseDialogBase(typeof(DecryptMailToast));
                        }
                    }, false);
                }
                catch (Exception e)
                {
                    // Errors end here and are logged, so the caller never sees an exception from
                    // this method.
                    MelvimexCore.Get<ILogger>().LogException(e);
                }
        }

        public bool ShowCancelScheduledRevokeWarning()
        {
            return OnUIThread(() =>
            {
                // Buttons are CANCEL at index 0 and CONFIRM at index 1, both upper-cased. The
                // brush uses the primary colour.
                var dialog = new Internal.WPF.Dialogs.MessageBox(
                    ResourceProvider.GetString("melvimexCancelScheduledRevokeWarning_Title"),
                    ResourceProvider.GetString("melvimexCancelScheduledRevokeWarning_Caption"),
                    Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                    new List<string>
                    {
                        ResourceProvider
                            .GetString("melvimexDeleteRevokeMessageBoxCancelButton")
                            .ToUpper(),
                        ResourceProvider
                            .GetString("melvimexDeleteRevokeMessageBoxConfirmButton")
                            .ToUpper()
                    },
                    1, 2, new SolidColorBrush(Common.Resources.PrimaryColor));
                ShowDialogWithParent(dialog);
                // True only for CONFIRM at index 1. Cancel, or any other outcome, returns false.
                return dialog.SelectedButton == 1;
            });
        }

        public void ShowCannotReplyForwardRetractedMessage()
        {
            // A native box with a fixed caption and an OK button. Nothing is returned.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUICannotForwardReplyRetracted_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public void ShowCannotReplyOrForwardSpecialMessage()
        {
            OnUIThread(() =>
            {
                // A single localized OK button. The result is not inspected because the method
                // returns nothing.
                var dialog = new Internal.WPF.Dialogs.MessageBox(
                    ResourceProvider.GetString("melvimexPreventForwardReplyToSpecialMessage_Title"),
                    ResourceProvider.GetString("melvimexPreventForwardReplyToSpecialMessage_Caption"),
                    Internal.WPF.Dialogs.EMessageBoxIcon.Information,
                    new List<string> { ResourceProvider.GetString("melvimexActionCustomAutoResolveOk_Text") }
                );
                ShowDialogWithParent(dialog);
            });
        }

        public bool ShowCannotSendSecureLoginError()
        {
            return OnUIThread(() =>
            {
                // A single Log In button, so no choice between indexes has to be made.
                var dialog = new Internal.WPF.Dialogs.MessageBox(
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    ResourceProvider.GetString("melvimexGeneralUISecuredLoginError_Caption"),
                    Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                    new List<string> { ResourceProvider.GetString("melvimexGeneralUIMessageBoxButtonLogIn_Caption") }
                );
                ShowDialogWithParent(dialog);
                // Returns the dialog's ButtonClicked flag rather than an index, because the only
                // button is Log In.
                return dialog.ButtonClicked;
            });
        }

        public bool ShowCannotSendUnsecureConnectionError()
        {
            return OnUIThread(() =>
            {
                // Buttons are Send Anyway at index 0 and Cancel at index 1.
                var dialog = new Internal.WPF.Dialogs.MessageBox(
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    ResourceProvider.GetString("melvimexGeneralUIConnectionError_Caption"),
                    Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                    new List<string>
                    {
                        ResourceProvider.GetString("melvimexGeneralUIMessageBoxButtonSendAnyway_Caption"),
                        ResourceProvider.GetString("melvimexGeneralUICancelButton_Content")
                    }
                );
                ShowDialogWithParent(dialog);
                // True means send anyway. Any SelectedButton value other than 0 yields false.
                return dialog.SelectedButton == 0;
            });
        }

        public bool? ShowCannotSendUnsecureLoginError()
        {
            // When the configuration turns the confirmation off, no dialog appears and the method
            // returns true, the same answer as choosing Send Anyway.
            if (SystemConfigurationFacade.CurrentValue.ShowConfirmationDialogWhenLoggedOut)
                return OnUIThread<bool?>(() =>
                {
                    // Buttons are Send Anyway at index 0 and Log In at index 1.
                    var dialog = new Internal.WPF.Dialogs.MessageBox(
                        ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                        ResourceProvider.GetString("melvimexGeneralUILoginError_Caption"),
                        Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                        new List<string>
                        {
                            ResourceProvider.GetString("melvimexGeneralUIMessageBoxButtonSendAnyway_Caption"),
                            ResourceProvider.GetString("melvimexGeneralUIMessageBoxButtonLogIn_Caption")
                        },
                        1, 2, null
                    );
                    ShowDialogWithParent(dialog);
                    // Mapping: 0 (Send Anyway) gives true, 1 (Log In) gives false, and any other
                    // value, such as a dialog closed without a button, gives null. The caller
                    // therefore has three outcomes to handle.
                    switch (dialog.SelectedButton)
                    {
                        case 0:
                            return true;
                        case 1:
                            return false;
                        default:
                            return null;
                    }
                });
            else
                return true;
        }

        public void ShowCannotSendWithoutMelvimexError()
        {
            // A native box with a fixed caption and an OK button.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUICannotSend_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public void ShowCannotSendSecureConnectionError()
        {
            OnUIThread(() =>
            {
                // The single button text is the literal OK rather than a resource string. The
                // dialog's result is not read.
                var dialog = new Internal.WPF.Dialogs.MessageBox(
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    ResourceProvider.GetString("melvimexGeneralUISecuredConnectionError_Caption"),
                    Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                    new List<string> { "OK" }
                );
                ShowDialogWithParent(dialog);
            });
        }

        public void ShowCloseWarning(IEnumerable<object> uploading, IEnumerable<object> downloading)
        {
            // A fixed localized caption with an OK button only, so the user can acknowledge but
            // not choose.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUICloseWarning_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public System.Windows.Forms.DialogResult ShowCompleteSecurityRights(object message)
        {
            return OnUIThread(() =>
            {
                // The message is cast with as, so a non-matching type reaches the dialog
                // constructor as null.
                var HumanErrorDetectionDialog = new AccessRightsSettingsDialog(
                    message as IMelvimexMessageOutlookEmail);
                var Show = ShowDialogWithParent(HumanErrorDetectionDialog);
                // GetValueOrDefault turns null, which comes from a non-modal show or a logged
                // exception, into false. Only a true dialog result maps to OK, and everything else
                // maps to Cancel.
                if (!Show.GetValueOrDefault()) return System.Windows.Forms.DialogResult.Cancel;
                return System.Windows.Forms.DialogResult.OK;
            });
        }

        public void ShowContactDetailsDialog(object contact, object book, object recipient = null)
        {
            OnUIThread(() =>
            {
                // Each argument is cast with as. The optional recipient defaults to null, and the
                // dialog then receives null for it.
                var contactDetailsDialog = new ContactDetailsDialog(
                    contact as IMelvimexContact, book as IMelvimexContactBook, recipient as IMelvimexRecipient);
                ShowDialogWithParent(contactDetailsDialog);
            });
        }

        public bool ShowDeleteWarning(bool isScheduled)
        {
            return OnUIThread(() =>
            {
                // isScheduled picks the later caption when true and the now caption when false.
                // Buttons are CANCEL at 0 and CONFIRM at 1, and the brush uses the red colour
                // rather than the primary one used by the revoke prompts.
                var dialog = new Internal.WPF.Dialogs.MessageBox(ResourceProvider.GetString("melvimexUnrevokeMessageBox_Title"), isScheduled ? ResourceProvider.GetString("melvimexScheduledDeleteLaterWarning_Caption"): ResourceProvider.GetString("melvimexScheduledDeleteNowWarning_Caption"), Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                    new List<string>
                    {
                        ResourceProvider.GetString("melvimexDeleteRevokeMessageBoxCancelButton").ToUpper(), ResourceProvider.GetString("melvimexDeleteRevokeMessageBoxConfirmButton").ToUpper()
                    },
                    1, 2, new SolidColorBrush(Common.Resources.LavaRedColor));
                ShowDialogWithParent(dialog);
                // True only when CONFIRM at index 1 was chosen.
                return dialog.SelectedButton == 1;
            });
        }

        public bool ShowDisableWithAttachments(int count)
        {
            // The count is turned into a string and fills placeholder {0} of the caption. Only Yes
            // returns true.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(ResourceProvider.GetString("melvimexDisableWithAttachments_Caption"),
                        count.ToString()), ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes);
        }

        // Method to show a dialog asking to disable Melvimex when there is a Melvimex sign session
        public bool ShowDisableWithMelvimexSignSession(int count)
        {
            // Same pattern as ShowDisableWithAttachments but with OK and Cancel buttons. Only OK
            // returns true.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(
                        ResourceProvider.GetString("melvimexDisableWithMelvimexSignAttachments_Caption"),
                        count.ToString()),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK);
        }

        public bool ShowDisableWithForward()
        {
            // This overload passes no owner window, unlike the boxes that call GetParent(). Only
            // OK returns true.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(
                        ResourceProvider.GetString("melvimexForwardAsHtmlMessage_Text"),
                        ResourceProvider.GetString("melvimexForwardAsHtmlMessage_Caption"),
                        System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question) ==
                    System.Windows.Forms.DialogResult.OK);
        }

        public void ShowExportContactsFailed()
        {
            // A fixed caption with an exclamation icon.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIExportContactsFailed_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public void ShowFileCountWarning()
        {
            // A fixed caption with an exclamation icon. Nothing is returned.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIFilesLimitReached_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public System.Windows.Forms.DialogResult ShowFilesNotAllSecuredWarning(IEnumerable<string> notSecureFiles,
            IEnumerable<string> notSendFiles)
        {
            // The raw OK or Cancel result goes back to the caller to act on.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIFilesNotSecured_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public void ShowGeneralSettingsDialog()
        {
            OnUIThread(() =>
            {
                // Shown modally. The method returns once the settings dialog closes.
                var dialog = new GeneralSettingsDialog();
                ShowDialogWithParent(dialog);
            });
        }

        public void ShowHumanErrorActionsDialog(object melvimexMessage)
        {
            OnUIThread(() =>
            {
                // A message of another type reaches the dialog constructor as null.
                var humanErrorDetectionDialog =
                    new HumanErrorDetectionDialog(melvimexMessage as IMelvimexMessageOutlookEmail);
                ShowDialogWithParent(humanErrorDetectionDialog);
            });
        }

        public bool ShowIncompleteAccountDialog(object acount)
        {
            // Only OK returns true. Cancel, or closing the box, returns false.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexIncompleteProfileWarning_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK);
        }

        public System.Windows.Forms.DialogResult ShowInlineAttachmentsDialog()
        {
            // The raw Yes or No result is returned for the caller to interpret.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexAddInlineAttachments_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.YesNo));
        }

        public string ShowInputMessageBox(string input, string title, string description, string OkButtonText)
        {
            return OnUIThread(() =>
            {
                // The caller's OK text is at index 0 and the localized Cancel is at index 1.
                var extraButtons = new List<string>
                    { OkButtonText, ResourceProvider.GetString("melvimexGeneralUICancelButton_Content") };
                // The input box is pre-filled with the caller's input value.
                var dialog = new MessageInputBox(
                    title, description,
                    input,
                    Internal.WPF.Dialogs.EMessageBoxIcon.Information, extraButtons);
                ShowDialogWithParent(dialog);
                // Only button 0 returns the edited text. Any other outcome returns the original
                // input, so a cancel looks the same as confirming unchanged text: input "draft"
                // cancelled gives back "draft".
                if (dialog.SelectedButton == 0)
                    return dialog.InputResult;
                else
                    return input;
            });
        }

        public System.Windows.Forms.DialogResult ShowInUseFileError(string name)
        {
            // The file name fills placeholder {0}. Retry and Cancel let the caller loop until the
            // file is free or the user gives up.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(ResourceProvider.GetString("melvimexInUseFileError"), name),
                    ResourceProvider.GetString("melvimexFileErrorTitle"),
                    System.Windows.Forms.MessageBoxButtons.RetryCancel,
                    System.Windows.Forms.MessageBoxIcon.Error));
        }

        public System.Windows.Forms.DialogResult ShowInvalidEnvelopeDialog()
        {
            // A fixed caption with an OK button. The DialogResult is returned as is.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIEnvelopeInvalid_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public ILoginDialog ShowLoginDialog(object interaction, LoginInteractionStage accountLoginStage,
            bool isModal = false)
        {
            var account = interaction as IMelvimexAccount;
            // Anything that is not an IMelvimexAccount gets null, and no dialog is created.
            if (account is null)
                return null;
            return OnUIThread(() =>
            {
                // The dialog is created on the UI thread, and this same instance is what the outer
                // OnUIThread returns to the caller.
                var dlg = new LoginDialog(account);
                // A nested UI-thread call runs the async body. It awaits SwitchLoginState before
                // showing, so the window appears only after the login stage has been applied.
                OnUIThread(async () =>
                {
                    await dlg.SwitchLoginState(account, accountLoginStage);
                    ShowDialogWithParent(dlg, isModal);
                });
                return dlg;
            });
        }

        public Task<string> ShowSamlDialog(object interaction)
        {
            var account = interaction as IMelvimexAccount;
            // A non-account gets an already completed task with an empty string, and no dialog is
            // shown.
            if (account is null) return Task.FromResult(string.Empty);

            return OnUIThread(() =>
            {
                MelvimexCore.Get<ILogger>().LogMessage("Constructing SAMLDialog", ELogLevel.Info);
                // Receives the SSO redirect URL, a false flag and the account's canonical email
                // address.
                var samlDialog = new SAMLDialog(account.SsoState.RedirectUrl, false, account.EmailAddress.Canonical);
                // ShowDialog is called directly rather than through ShowDialogWithParent, so no
                // owner is attached and any exception here is not caught in this method.
                samlDialog.ShowDialog();
                MelvimexCore.Get<ILogger>().LogMessage("Finished showing SAMLDialog", ELogLevel.Info);
                // The token is read after the modal dialog closes and is wrapped in an already
                // completed task. The whole exchange runs synchronously inside OnUIThread.
                return Task.FromResult(samlDialog.Token);
            });

        }

        public Task<string> ShowSamlPasswordDialog(object interaction)
        {
            var account = interaction as IMelvimexAccount;
            // The account serves only as a guard. Non-accounts get an empty string, and no dialog
            // is shown.
            if (account is null) return Task.FromResult(string.Empty);

            return OnUIThread(() =>
            {
                MelvimexCore.Get<ILogger>().LogMessage("Constructing SAMLPasswordAdoptDialog", ELogLevel.Info);
                var adoptPasswordDialog = new SAMLPasswordAdoptDialog();
                // Shown directly with ShowDialog, so it has no owner window set by this class.
                adoptPasswordDialog.ShowDialog();
                MelvimexCore.Get<ILogger>().LogMessage("Finished showing SAMLPasswordAdoptDialog", ELogLevel.Info);
                // The password entered by the user is read after the dialog closes and returned in
                // a completed task.
                return Task.FromResult(adoptPasswordDialog.Password);
            });
        }

        public void ShowLogoutConfirmation()
        {
            // An informational box with an Asterisk icon and an OK button.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUILogoutConfirmation_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk));
        }

        public void ShowMessageExpirationDialog(object messageWrapper)
        {
            OnUIThread(() =>
            {
                // The plain Window is replaced by one of the two constructors below. The draft
                // wrapper is checked first, and any other value is cast to MessageWrapper,
                // becoming null if it does not match.
                var window = new Window();
                if (messageWrapper is MelvimexDraftWrapper draftWrapper)
                    window = new MessageExpirationDialog(draftWrapper);
                else
                    window = new MessageExpirationDialog(messageWrapper as MessageWrapper);

                ShowDialogWithParent(window);
            });
        }

        public System.Windows.Forms.DialogResult ShowNoSubjectWarning()
        {
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIEmptySubjectError_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                    System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public void ShowOriginalMessage(object zivIncomingMessage)
        {
            OnUIThread(() =>
            {
                // A non-matching argument reaches the dialog as null.
                var originalDialog = new IncomingMessageDialog(zivIncomingMessage as IMelvimexIncomingMessage);
                // Non-modal, so the method returns as soon as the window is shown and
                // ShowDialogWithParent returns null.
                ShowDialogWithParent(originalDialog, false);
            });
        }

        /// <summary>
        /// Shows the progress dialog only when the files are IMelvimexIncomingFile items and the
        /// message is an IMelvimexIncomingMessage; otherwise nothing happens.
        /// </summary>
        public void ShowProgressOfAttachmentAdding(object filesToAttachToMail, object mail, object melvimexIncomingMessage)
        {
            // Uses OnMelvimexUIThread with false, like the busy toast, rather than OnUIThread.
            OnMelvimexUIThread(() =>
            {
                if (filesToAttachToMail is IEnumerable<IMelvimexIncomingFile> files)
                {
                    IMelvimexIncomingMessage melvimexMSG = melvimexIncomingMessage as IMelvimexIncomingMessage;
                    if (melvimexMSG != null)
                    {
                        // Shown modally. It receives the typed file sequence, the mail object as
                        // given and the typed message.
                        var attachmentProgress = new ShowAttachmentAddingDialog(files, mail, melvimexMSG);
                        ShowDialogWithParent(attachmentProgress);
                    }
                }
            }, false);
        }

        public bool ShowQuestionRevokeDialog()
        {
            // Only OK returns true.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIQuestionRevoke_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                    System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK);
        }

        public void ShowRecipient2FADialog(object melvimexIncomingConversation, object participantWrapper)
        {
            OnUIThread(() =>
            {
                // If any of the three checks below fails, the plain Window created here is what
                // gets shown.
                var window = new Window();
                if (melvimexIncomingConversation != null && participantWrapper != null)
                    if (participantWrapper is ParticipantWrapper wrapper)
                        if (melvimexIncomingConversation is IMelvimexIncomingConversation conversation)
                            window = new Recipient2FADialog(conversation, wrapper);

                ShowDialogWithParent(window);
            });
        }

        public bool ShowRecipientError(List<string> recipients)
        {
            return OnUIThread(() =>
            {
                var recpVal = string.Join(", ", recipients);
                // Only Yes returns true.
                return System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(ResourceProvider.GetString("melvimexGeneralUIRecipientErrorMelvimex_Caption"),
                        recpVal),
                    ResourceProvider.GetString("melvimexGeneralUIRecipientError_Title"),
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes;
            });
        }

        public System.Windows.Forms.DialogResult ShowRemoveAccountDialog()
        {
            // The raw Yes or No result is returned.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIRemoveAccount_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public bool ShowRemoveDeletedMessageBox(string sendername)
        {
            // The token {{sender}} is replaced with sendername in both the text and the caption.
            // No owner window is passed.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(
                        ResourceProvider.GetString("melvimexSenderDeletedMessage_Text").Replace(
                            "{{sender}}", sendername),
                        ResourceProvider.GetString("melvimexSenderDeletedMessage_Caption").Replace(
                            "{{sender}}", sendername),
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question) !=
                    System.Windows.Forms.DialogResult.No);
        }

        public bool ShowRemoveRevokedMessageBox(string sendername)
        {
            // Same token replacement and Yes/No mapping as ShowRemoveDeletedMessageBox, using the
            // revoked-message strings.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(
                        ResourceProvider.GetString("melvimexSenderRevokedMessage_Text").Replace(
                            "{{sender}}",
                            sendername),
                        ResourceProvider.GetString("melvimexSenderRevokedMessage_Caption").Replace(
                            "{{sender}}",
                            sendername),
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question) !=
                    System.Windows.Forms.DialogResult.No);
        }

        public System.Windows.Forms.DialogResult ShowReplyAccessWarning(object message)
        {
            // Retry and Cancel let the caller try the reply again or stop.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIReplyAccessWarning_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.RetryCancel,
                    System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public bool ShowRevokeWarning(bool isScheduled)
        {
            return OnUIThread(() =>
            {
                // isScheduled picks the later or the now caption. Buttons are CANCEL at 0 and
                // CONFIRM at 1, with the primary colour brush.
                var dialog = new Internal.WPF.Dialogs.MessageBox(ResourceProvider.GetString("melvimexUnrevokeMessageBox_Title"), isScheduled ? ResourceProvider.GetString("melvimexScheduledRevokeLaterWarning_Caption") : ResourceProvider.GetString("melvimexScheduledRevokeNowWarning_Caption"), Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                    new List<string>
                    {
                        ResourceProvider.GetString("melvimexDeleteRevokeMessageBoxCancelButton").ToUpper(), ResourceProvider.GetString("melvimexDeleteRevokeMessageBoxConfirmButton").ToUpper()
                    },
                    1, 2, new SolidColorBrush(Common.Resources.PrimaryColor));

                ShowDialogWithParent(dialog);
                // True only when CONFIRM at index 1 was chosen.
                return dialog.SelectedButton == 1;
            });
        }

        public string ShowSaveFileAsDialog(string fileName)
        {
            return OnUIThread(() =>
            {
                // The filter is built from the proposed name's extension: "report.pdf" gives
                // "Specific file (*.pdf)|*.pdf|All files (*.*)|*.*". The first entry is the one
                // selected by default.
                var filesaveVal = new System.Windows.Forms.SaveFileDialog
                {
                    FileName = fileName,
                    AddExtension = true,
                    Filter = $"Specific file (*{Path.GetExtension(fileName)})|*{Path.GetExtension(fileName)}|All files (*.*)|*.*"
                };
                // Any outcome other than OK returns null, so null means the user cancelled.
                if (filesaveVal.ShowDialog(GetParent()) != System.Windows.Forms.DialogResult.OK) return null;
                try
                {
                    return filesaveVal.FileName;
                }
                catch (PathTooLongException)
                {
                    // After the too-long-path box, the method calls itself with the original file
                    // name. The picker reopens until the user picks a usable path or cancels.
                    OnUIThread(() => System.Windows.Forms.MessageBox.Show(GetParent(),
                        ResourceProvider.GetString("a11y_filePathToLong_Text"),
                        ResourceProvider.GetString("a11y_filePathToLong_Title"),
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error));
                    return ShowSaveFileAsDialog(fileName);
                }
            });
        }

        public IEnumerable<string> ShowSelectFilesToAttachDialog()
        {
            return OnUIThread(() =>
            {
                // Multiple selection is allowed, and the filter accepts every file type.
                var openFileDialog = new System.Windows.Forms.OpenFileDialog
                {
                    Multiselect = true,
                    Filter = "All FilesOut (*.*)|*.*",
                    Title = ResourceProvider.GetString("melvimexSelectAttachments_Text")
                };
                // Cancel returns null. OK returns every selected full path.
                if (openFileDialog.ShowDialog(GetParent()) != System.Windows.Forms.DialogResult.OK) return null;
                return openFileDialog.FileNames;
            });
        }

        public IEnumerable<string> ShowSelectFolderToAttachDialog(bool multiSelect)
        {
            return OnUIThread(() =>
            {
                // multiSelect is passed to the folder dialog's constructor, and the title comes
                // from resources.
                var folderBrowserDialog = new FolderSelectDialog(multiSelect)
                {
                    Title = ResourceProvider.GetString("melvimexSelectFolder_Text")
                };
                // This dialog takes the owner as a raw handle and reports success as a bool. False
                // returns null.
                if (!folderBrowserDialog.ShowDialog(GetParent().Handle)) return null;
                return folderBrowserDialog.FileNames;
            });
        }

        public System.Windows.Forms.DialogResult ShowSendCompleteMessageDialog(object message, bool modal,
            Action onClose)
        {
            return System.Windows.Forms.DialogResult.Abort;
        }

        public void ShowSendFailedDialog(object message)
        {
            // A fixed caption with an exclamation icon. Nothing is returned.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUISendFailed_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public void ShowSharedAddressBook(object account, object message, string searchBoxText = "")
        {
            // Both casts must succeed for the dialog to open. Otherwise the method returns without
            // showing anything.
            if (account is IMelvimexAccount _account)
                if (message is IMelvimexMessageOutlookEmail _message)
                    OnUIThread(() =>
                    {
                        // searchBoxText is passed to the address book dialog together with the
                        // typed account and message.
                        var dialog = new AddressBookDialog(_account, _message, searchBoxText);
                        ShowDialogWithParent(dialog);
                    });
        }

        public void ShowStartingOutlookDialog()
        {
            return;
        }

        public void ShowTestDialog()
        {
            // Shown modally with the mail window as owner when called off the UI thread.
            OnUIThread(() => { ShowDialogWithParent(new TestDialog()); });
        }

        /// <summary>
        /// Returns the files the user flagged with AttachToNonMelvimexMessage, as a list, when the
        /// dialog is confirmed. It returns null when the dialog is cancelled or when filesToAttach
        /// is not a sequence of IMelvimexIncomingFile.
        /// </summary>
        public object ShowTotalAttachmentSizeTooLargeForNonMelvimex(
            object filesToAttach, double sizeOfAttachmentsNonQuoteEmail)
        {
            return OnUIThread(() =>
            {
                // Anything that is not a sequence of IMelvimexIncomingFile skips the dialog and
                // falls through to the null return.
                if (filesToAttach is IEnumerable<IMelvimexIncomingFile> filesOut)
                {
                    var dialog = new SelectAttachmentsToForwardDialog(filesOut, sizeOfAttachmentsNonQuoteEmail);
                    // Only a true result counts as confirmation. False or null falls through to
                    // null. The flags are filtered after the dialog closes: three files with two
                    // flagged give a list of two.
                    if (ShowDialogWithParent(dialog).GetValueOrDefault())
                        return filesOut.Where(f => f.AttachToNonMelvimexMessage)
                            .ToList();
                }

                return null;
            });
        }

        public void ShowTroubleshootWizard()
        {
            // Shown modally. The method returns when the wizard closes.
            OnUIThread(() => ShowDialogWithParent(new TroubleshootWizard()));
        }

        public bool ShowTutorialWizard(bool firstTime = true, Tutorials? tutorial = null, bool modal = true, object account = null)
        {
            // A non-modal request is refused with false while a wizard is already open. Modal
            // requests skip this check.
            if (!modal && TutorialWizard.OneWizardAlreadyOpen)
                return false;
            // Once past the check, the method returns true whatever the wizard does afterwards.
            OnUIThread(() =>
            {
                // firstTime, the optional tutorial and the account are passed through to the
                // wizard unchanged.
                var dialog = new TutorialWizard(firstTime, tutorial, account);
                ShowDialogWithParent(dialog, modal);
            });
            return true;
        }

        public void ShowUnableToPrepareSend(string outlookMessage)
        {
            // The text from the mail client is appended after a blank line, below the localized
            // caption.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIOutlookError_Caption") +
                    "\n\n" + outlookMessage,
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        public System.Windows.Forms.DialogResult ShowUnauthorizedFileAccessWarning(string name)
        {
            // The file name fills placeholder {0}. There is only an OK button, so the result is
            // always a plain acknowledgement.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(
                        ResourceProvider
                            .GetString("melvimexUnauthorizedFileAccessWarning"),
                        name),
                    ResourceProvider.GetString("melvimexFileErrorTitle"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error));
        }

        public System.Windows.Forms.DialogResult ShowUnknownFileError(string name)
        {
            // Same layout as the unauthorized-access warning, using the unknown-error string.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(
                        ResourceProvider
                            .GetString("melvimexUnknownFileError"),
                        name),
                    ResourceProvider.GetString("melvimexFileErrorTitle"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error));
        }

        public bool ShowUnrevokeWarning()
        {
            return OnUIThread(() =>
            {
                // Buttons are CANCEL at 0 and CONFIRM at 1, with the primary colour brush.
                var dialog = new Internal.WPF.Dialogs.MessageBox(ResourceProvider.GetString("melvimexUnrevokeMessageBox_Title"), ResourceProvider.GetString("melvimexUnrevokeMessageBox_Caption"), Internal.WPF.Dialogs.EMessageBoxIcon.Warning,
                    new List<string>
                    {
                        ResourceProvider.GetString("melvimexDeleteRevokeMessageBoxCancelButton").ToUpper(), ResourceProvider.GetString("melvimexDeleteRevokeMessageBoxConfirmButton").ToUpper()
                    },
                    1, 2, new SolidColorBrush(Common.Resources.PrimaryColor));

                ShowDialogWithParent(dialog);
                // True only when CONFIRM at index 1 was chosen.
                return dialog.SelectedButton == 1;
            });
        }

        /// <summary>
        /// Returns false without showing anything when recipient is not an IMelvimexRecipient. The
        /// format slots receive, in order, the contact's original address, the contact's phone
        /// number and the recipient's access phone number.
        /// </summary>
        public bool ShowUpdateContactDialog(object recipient)
        {
            return OnUIThread(() =>
            {
                if (!(recipient is IMelvimexRecipient recip))
                    return false;
                // Yes returns true, and No or closing the box returns false.
                return System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(ResourceProvider.GetString("melvimexUpdateContactPhone_Caption"),
                        recip
                            .Contact.EmailAddress.Original,
                        recip
                            .Contact.PhoneNumber,
                        recip
                            .AccessPhoneNumber),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes;
            });
        }

        public void ShowUpdateNotFound()
        {
            // Caption only, with an owner. WinForms then shows no title, an OK button and no icon.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIUpdateNotFound_Caption")));
        }

        public void ShowUpdateNotPossible()
        {
            // Same caption-only form as ShowUpdateNotFound.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIUpdateNotPossible_Caption")));
        }

        public System.Windows.Forms.DialogResult ShowUpdatePerformDialog()
        {
            // The raw Yes or No result is returned for the caller to decide whether to update.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIPerformUpdate_Caption"),
                    ResourceProvider.GetString("melvimexGeneralUIMessageBox_Title"),
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question));
        }

        public void ShowUpdateUptoDate()
        {
            // Caption-only box with an owner and a default OK button.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexGeneralUIUpdateUpToDate_Caption")));
        }

        public void ShowUserSettingsDialog(object account)
        {
            OnUIThread(() =>
            {
                // A non-account argument reaches the dialog as null.
                var userSettingsDialog = new UserSettingsDialog(account
                    as IMelvimexAccount);
                ShowDialogWithParent(userSettingsDialog);
            });
        }

        public System.Windows.Forms.DialogResult TroubleShootLogWarning()
        {
            // The raw OK or Cancel result is returned. Its own title key is used rather than the
            // shared message box title.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexTroubleshootEmailLogWarning_Caption"),
                    ResourceProvider.GetString("melvimexTroubleshootEmailLogWarning_Title"),
                    System.Windows.Forms.MessageBoxButtons.OKCancel,
                    System.Windows.Forms.MessageBoxIcon.Asterisk));
        }

        public void ShowUnknownSendingError()
        {
            // Uses its own title key rather than the shared title.
            OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    ResourceProvider.GetString("melvimexUnknownSendError_Caption"),
                    ResourceProvider.GetString("melvimexUnknownSendError_Title"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation));
        }

        /// <summary>
        /// Every dialog in this class goes through here. The mail client's window is set as owner
        /// only when the call arrives off the UI thread. MelvimexDialogBase windows also receive
        /// that owner handle in WindowOwnerHandle. The result is ShowDialog's value for modal
        /// windows. It is null for non-modal windows and whenever showing throws. Exceptions are
        /// logged and swallowed, so callers must treat null as "no answer" rather than as a failure
        /// signal.
        /// </summary>
        public bool? ShowDialogWithParent(Window window, bool isModal = true)
        {
            try
            {
                if (!IsUIThread())
                {
                    // The native owner is set before the window is shown, so a modal window stays
                    // above the mail client.
                    var handle = new WindowInteropHelper(window)
                    {
                        Owner = GetParent().Handle
                    };
                    // Only MelvimexDialogBase exposes WindowOwnerHandle; other Window types get
                    // just the interop owner.
                    if (window is WPF.Custom.MelvimexDialogBase w) w.WindowOwnerHandle = handle.Owner;
                }

                // For a modal window this returns ShowDialog's nullable result directly.
                if (isModal) return window.ShowDialog();

                // Show returns at once, so execution falls through to the null return below.
                window.Show();
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e);
            }

            return null;
        }

        /// <summary>
        /// Has no effect unless signing is enabled in the system configuration. CanToggleSignPane
        /// is set on the controller resolved from MelvimexCore before the event is raised, so
        /// handlers see it already set. A null enable is passed through unchanged to the handlers.
        /// </summary>
        public void ToggleMelvimexSignPane(bool? enable = null)
        {
            // The system configuration is read on every call, before anything else happens.
            var config = MelvimexCore.Get<IOptions<SystemConfiguration>>().Value;
            if (!config.EnableMelvimexSign)
                return;

            // Resolved through MelvimexCore rather than set on this instance, so the flag lands on
            // whichever controller is registered for IUIController.
            MelvimexCore.Get<IUIController>()
                .CanToggleSignPane = true;
            // With no subscribers, nothing happens beyond setting the flag above.
            MelvimexSignPaneToggle?.Invoke(this, new ToggleEventArgs { Enable = enable });
        }

        public void ShowReadingPane()
        {
            // Nothing happens when no handler is attached.
            ShowReadingPaneButtonClicked?.Invoke(this, EventArgs.Empty);
        }

        public System.Windows.Forms.DialogResult ShowFileSizeToLargeForSecureEmailWarning(string fileName, double fileSizeInMb, double maxFileSizeInMb)
        {
            // Placeholders receive, in order, the file name, the file's size in MB and the maximum
            // size in MB. For example "a.zip", 30.5 and 25 fill {0}, {1} and {2} through
            // string.Format.
            return OnUIThread(() =>
                System.Windows.Forms.MessageBox.Show(GetParent(),
                    string.Format(
                        ResourceProvider.GetString("melvimexFileSizeToLargeForSecureEmailWarning"), fileName, fileSizeInMb, maxFileSizeInMb),
                    ResourceProvider.GetString("melvimexFileSizeToLargeForSecureEmailWarningTitle"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error));
        }
    }
}
