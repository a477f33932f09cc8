using AddinExpress.MSO;
using Microsoft.Extensions.Logging;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Core.Config;
using Melvimex.Extensions.Logging;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Localization.Provider;
using Melvimex.Messages;
using Melvimex.OfficePlugin.Addin;
using Melvimex.OfficePlugin.Controllers.Interfaces;
using Melvimex.OfficePlugin.Properties;
using Melvimex.OfficePlugin.Mail;
using Melvimex.OfficePlugin.Views;
using Melvimex.OfficePlugin.Views.Dialogs;
using Melvimex.Validation;
using Color = System.Windows.Media.Color;
using OlImportance = Microsoft.Office.Interop.Outlook.OlImportance;
using PumpingSynchronizationContext = Melvimex.Common.Utils.PumpingSynchronizationContext;
using Melvimex.Common.Model;

namespace Melvimex.OfficePlugin.Controllers
{
    /// <summary>
    /// Ribbon controller for the Outlook tab. It tracks the message in the active context and
    /// shows, hides, enables or disables the buttons to match that message's account state, its
    /// type (draft or incoming) and the updater status.
    /// </summary>
    public class OutlookRibbonController : AddinControllerBase, IOutlookRibbonController
    {
        private readonly IOutlookController _outlookController;
        private ILegacyMelvimexMessageBase _message;
        /// <summary>
        ///     Gets the 'accounts' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonAccounts { get; set; }
        public ADXRibbonMenu ButtonWizards { get; set; }

        /// <summary>
        ///     Gets the 'attachments' button of the ribbon.
        /// </summary>
        public ADXRibbonMenu ButtonAddAttachment { get; set; }
        public ADXRibbonButton ButtonAddFile { get; set; }
        public ADXRibbonButton ButtonAddFolder { get; set; }

        /// <summary>
        ///     Gets the 'addressbook' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonAddressBook { get; set; }

        /// <summary>
        ///     Gets the 'feedback' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonFeedback { get; set; }

        /// <summary>
        ///     Gets the 'help' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonHelp { get; set; }

        /// <summary>
        ///     Gets the 'login' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonLogin { get; set; }

        /// <summary>
        ///     Gets the 'logout' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonLogout { get; set; }

        /// <summary>
        ///     Gets the 'settings' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonSettings { get; set; }

        /// <summary>
        ///     Gets the 'Update' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonUpdate { get; set; }

        /// <summary>
        ///     Gets the 'Wizard' button of the ribbon.
        /// </summary>
        public ADXRibbonButton ButtonWizard { get; set; }

        /// <summary>
        ///     Gets the 'compose' group of the ribbon.
        /// </summary>
        public ADXRibbonGroup GroupCompose { get; set; }

        /// <summary>
        ///     Gets the 'main' group of the ribbon.
        /// </summary>
        public ADXRibbonGroup GroupMain { get; set; }

        /// <summary>
        /// The message the ribbon currently reflects. Setting it moves the weak PropertyChanged
        /// subscription from the old message to the new one, so change events only ever come from
        /// the current message.
        /// </summary>
        public ILegacyMelvimexMessageBase Message
        {
            get => _message;

            set
            {
                // Assigning the same instance again returns early. Without this check the handler
                // would be removed and added again for no effect.
                if (ReferenceEquals(value, _message))
                    return;
                if (_message != null)
                    _message.PropertyChangedWeak -= Message_PropertyChanged;
                _message = value;
                if (_message != null)
                    _message.PropertyChangedWeak += Message_PropertyChanged;
            }
        }

        public ADXRibbonTab RibbonTab { get; set; }

        private bool IsInitialized => RibbonTab != null;
        
        public OutlookRibbonController(IAddinModule addin, IOutlookController outlookController) : base(addin) =>
            _outlookController = outlookController;

        #region Implementation of IOutlookRibbonController

        /// <summary>
        /// Subscribes to updater status changes before the first UpdateUpdateButton call, so any
        /// status change after that point also reaches the button.
        /// </summary>
        public void Initialize()
        {
            Updater.UpdateStatusChanged += Updater_UpdateStatusChanged;
            UpdateUpdateButton();

            SetDefaultTexts();
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'about' button.
        ///     This event opens the about dialog.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        public void OnAboutButtonClicked(object sender, IRibbonControl control) =>
            MelvimexCore.Get<IDialogService>().ShowDialog<AboutDialog>();

        public void OnSignOverviewButtonClicked(object sender, IRibbonControl control)
        {
            // Drafts and incoming messages keep their account on different interfaces. The draft's
            // account is tried first. If the message is neither kind, the result is null and the
            // dialog is not shown.
            var currentAccount = (Message as IMelvimexMessageOutlookEmail)?.Account ??
                                 (Message as IMelvimexIncomingMessage)?.Account;

            if (currentAccount == null)
                return;


            _melvimexUIController.ShowSignOverviewDialog(currentAccount);
        }

        public void OnAccountsButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            // Unlike the sign overview, a null account is passed on to the dialog here rather than
            // stopping the call.
            var currentAccount = (Message as IMelvimexMessageOutlookEmail)?.Account ??
                                 (Message as IMelvimexIncomingMessage)?.Account;
            _melvimexUIController.ShowAccountOverviewDialog(currentAccount, false, false);
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'account' button.
        ///     This event displays the account settings dialog.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnAccountSettingsButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            if (Message is IMelvimexMessageOutlookEmail mail && mail?.Account != null)
            {
                _melvimexUIController.ShowUserSettingsDialog(mail.Account);
                return;
            }
            if (Message is IMelvimexIncomingMessage incMessage && incMessage?.Account != null)
                _melvimexUIController.ShowUserSettingsDialog(incMessage.Account);
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'addressbook' button.
        ///     This event displays the addressbook for recipient selection.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnAddressBookClicked(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                if (Message is IMelvimexMessageOutlookEmail mail)
                    _melvimexUIController.ShowSharedAddressBook(mail.Account, mail);
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e);
            }
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'attach file' button.
        ///     This event checks if the email is a draft and opens the file dialog to allow the user to pick any files.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnAttachFileButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            var draftEmail = Message as IMelvimexMessageOutlookEmail;

            // Only drafts whose account is logged in may attach files. Incoming messages and
            // logged-out drafts return without showing the dialog.
            if (draftEmail == null || !draftEmail.Account.IsLoggedIn)
                return;

            var result = _melvimexUIController.ShowSelectFilesToAttachDialog();
            // A null selection (dialog cancelled) and an empty selection both add nothing.
            if (result?.Any() == true)
                draftEmail.MessageFiles.AddFilesByPath(result);
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'attach folder' button.
        ///     This event checks if the email is a draft and opens the folder dialog to allow the user to pick any folders.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnAttachFolderButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            if (!(Message is IMelvimexMessageOutlookEmail draftEmail) || !draftEmail.Account.IsLoggedIn)
                return;

            var result = _melvimexUIController.ShowSelectFolderToAttachDialog(true);
            // A null or empty selection returns here, so the code below always has a non-null list
            // with at least one path.
            if (!result?.Any() ?? true)
                return;
            // If even one selected path is not an existing directory, nothing is added.
            if (result.Any() && result.All(f => Directory.Exists(f)))
            {
                // If any folder fails the length check, the user gets the error box and none of
                // the selected folders are attached.
                if (result.Any(f => GeneralUtils.FolderContainsToMuchCharacters(f)))
                {
                    MessageBox.Show(ResourceProvider.GetString("melvimexFolderPathToLongError_Text"),
                        ResourceProvider.GetString("melvimexFolderPathToLongError_Caption"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                draftEmail.MessageFiles.AddFolder(result);
            }
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'feedback' button.
        ///     This event opens the feedback page in the browser.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnFeedbackButtonClicked(object sender, IRibbonControl control, bool pressed) =>
            Process.Start(new Uri("https://www.securemail.example/feedback").ToString());

        /// <summary>
        ///     Event subscribed to the click event of the 'help' button.
        ///     This event opens the troubleshooting wizard.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnHelpButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            try
            {
                _melvimexUIController.ShowTroubleshootWizard();
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e);
            }
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'login' button.
        ///     This event checks if the mail is written and will log in with the account attached.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnLoginButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            if (Message is IMelvimexMessageOutlookEmail mail && mail?.Account != null)
            {
                // The explicit-logout flag is cleared before signing in, so an earlier manual
                // logout does not block this interactive sign-in.
                MelvimexCore.Get<IExplicitLogoutManager>()
                        .AddOrUpdateExplicitLogoutStatus(mail.Account, false);
                MelvimexCore.Get<ISessionManager>().SignInWithInteraction(mail.Account, 
                                                                        isUserOriginated: true);
                return;
            }
                
            // Same steps as for a draft, for a message being read.
            if (Message is IMelvimexIncomingMessage incMessage && incMessage?.Account != null)
            {
                MelvimexCore.Get<IExplicitLogoutManager>()
                        .AddOrUpdateExplicitLogoutStatus(incMessage.Account, false);
                MelvimexCore.Get<ISessionManager>().SignInWithInteraction(incMessage.Account, 
                                                                        isUserOriginated: true);
            }
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'logout' button.
        ///     This event checks if a mail is written and will log out with the account attached.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnLogoutButtonClicked(object sender, IRibbonControl control, bool pressed)
        {
            if (Message is IMelvimexMessageOutlookEmail mail)
            {
                Logout(mail?.Account);
                return;
            }
            if (Message is IMelvimexIncomingMessage incMessage) Logout(incMessage?.Account);
        }

        /// <summary>
        ///     Event subscribed to the click event of the 'settings' button.
        ///     This event opens the settings UI.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnSettingsButtonClicked(object sender, IRibbonControl control, bool pressed) =>
            _melvimexUIController.ShowGeneralSettingsDialog();

        /// <summary>
        ///     Event subscribed to the click event of the 'Wizard' button.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="control">The control of the button clicked.</param>
        /// <param name="pressed">True if the button was pressed, false if toggled off.</param>
        public void OnWizardButtonClicked(object sender, IRibbonControl control, bool pressed, Tutorials tutorial) =>
            _melvimexUIController.ShowTutorialWizard(false, tutorial);


        /// <summary>
        /// Texts are reset first, and then the button states are re-read from the active Outlook
        /// context.
        /// </summary>
        public void RefreshRibbon()
        {
            SetDefaultTexts();
            UpdateAll();
        }

        public void SetDefaultTexts() => SetDefaultTexts(RibbonTab);

        /// <summary>
        /// Updates the whole ribbon for the given message, which may be null. The order of the type
        /// checks matters: the concrete MelvimexIncomingMessage is checked before the draft
        /// interface. A message of any other type changes nothing beyond the assignment of Message.
        /// </summary>
        public void UpdateAll(ILegacyMelvimexMessageBase message)
        {
            Message = message;

            if (message == null)
                UpdateNoMessage();
            else if (message is MelvimexIncomingMessage incomingMail)
                UpdateIncomingAll(incomingMail);
            else if (message is IMelvimexMessageOutlookEmail draftMail)
                UpdateDraftAll(draftMail);

            // DLP-only mode runs last, so it hides the compose buttons after the per-message
            // updates above have set their state.
            if (SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode == true)
                UpdateDLPOnlyMode();
        }

        /// <summary>
        /// Resolves the mail item from the active context and treats it as a draft first, then as
        /// an incoming message. If neither matches, message stays null and the ribbon shows the
        /// no-message state. The account is captured only so that a failure can be logged against
        /// it.
        /// </summary>
        public void UpdateAll()
        {
            IMelvimexAccount account = default;
            try
            {
                var mailItem = MelvimexCore.Get<IMailItemResolver>()
                    .GetMailItemFromActiveContext();
                ILegacyMelvimexMessageBase message = default;

                if (mailItem != null)
                {
                    var draftEmail = _outlookController.CurrentMessageOps.GetDraftMessageFromMail(mailItem);
                    account = draftEmail?.Account;
                    message = draftEmail;
                    
                    if (draftEmail == null)
                    {
                        var incomingMail = _outlookController.CurrentMessageOps.GetIncomingMessageFromMail(mailItem);
                        account = incomingMail?.Account;
                        message = incomingMail;
                    }
                }

                UpdateAll(message);
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, ELogLevel.Error, account);
            }
        }

        /// <summary>
        /// Sets the explicit-logout flag before signing out. The sign-out runs fire-and-forget, so
        /// the confirmation and the closing of the pane happen without waiting for it to finish.
        /// </summary>
        private void Logout(IMelvimexAccount account)
        {
            try
            {
                if (account is null)
                    return;

                MelvimexCore.Get<IExplicitLogoutManager>()
                                .AddOrUpdateExplicitLogoutStatus(account, true);

                MelvimexCore.Get<ITaskScheduler>().RunAndForget(async () =>
                {
                    await MelvimexCore.Get<ISessionManager>()
                                    .SignOut(account);
                });

                _melvimexUIController.ShowLogoutConfirmation();
                _melvimexUIController.ToggleMelvimexSignPane(false);
            }
            catch (Exception e)
            {
                _melvimexLogReporter.LogException(e, ELogLevel.Error, account);
            }
        }

        /// <summary>
        /// Changes raised while Outlook is sending are ignored. Other changes are posted to the
        /// unique pumping context so the ribbon is updated there and not on the thread that raised
        /// the event.
        /// </summary>
        private void Message_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (OutlookController.IsBusySending)
                return;

            PumpingSynchronizationContext.PostOnUniqueContext(() =>
            {
                // Checked again when the posted work runs: by then the add-in may be closed, or
                // Message may point to a different message, and in either case this event is
                // stale.
                if (AddinClosed || sender != Message)
                    return;

                if (Message is IMelvimexMessageOutlookEmail draftMail)
                    UpdateDraft(draftMail, e);
                else if (Message is IMelvimexIncomingMessage incomingMail)
                    UpdateIncoming(incomingMail);
            }, MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
        }

        /// <summary>
        /// Returns without doing anything if any of the four buttons is not yet created. A null
        /// message, or one that is disabled or not monitored, disables all four buttons.
        /// </summary>
        private void UpdateAttachFileButton(IMelvimexMessageOutlookEmail message)
        {
            if (ButtonAddressBook is null || ButtonAddFile is null || ButtonAddFolder is null || ButtonAddAttachment is null)
                return;

            if (message != null && message.IsEnabled && message.MonitoringEnabled)
            {
                ButtonAddressBook.Enabled = message.Account.IsLoggedIn;
                ButtonAddFile.Enabled = true;
                ButtonAddFolder.Enabled = true;
                // This assignment comes after line 452 and overwrites it, so the address book
                // button ends up enabled whatever the login state.
                ButtonAddressBook.Enabled = true;
                ButtonAddAttachment.Enabled = SystemConfigurationFacade.CurrentValue.AreMelvimexAttachmentsEnabled && message.Account.IsLoggedIn;
            }
            else
            {
                ButtonAddFile.Enabled = false;
                ButtonAddAttachment.Enabled = false;
                ButtonAddFolder.Enabled = false;
                ButtonAddressBook.Enabled = false;
            }
        }

        private void UpdateDraft(IMelvimexMessageOutlookEmail message, PropertyChangedEventArgs eventArgs)
        {
            if (!IsInitialized)
                return;

            if (message is null)
                return;
            // Only account, monitoring and enabled changes affect the ribbon. All other properties
            // are ignored.
            switch (eventArgs.ChangedProperty)
            {
                case EPropertyChanged.Account:
                    UpdateLogInOutButtons(message.Account);
                    UpdateAttachFileButton(message); break;
                case EPropertyChanged.MonitoringEnabled:
                case EPropertyChanged.IsEnabled:
                    UpdateAttachFileButton(message); break;
            }

        }

        private void UpdateDraftAll(IMelvimexMessageOutlookEmail message)
        {
            if (!IsInitialized)
                return;

            GroupCompose.Visible = true;
            UpdateDraftControls(message);
        }

        private void UpdateDraftControls(IMelvimexMessageOutlookEmail message)
        {
            UpdateLogInOutButtons(message?.Account);
            UpdateAttachFileButton(message);
        }

        private void UpdateIncoming(IMelvimexIncomingMessage message)
        {
            if (message is null)
                return;
            UpdateIncomingControls(message);
        }

        private void UpdateIncomingAll(IMelvimexIncomingMessage message)
        {
            if (!IsInitialized)
                return;
            // GroupCompose is set after a null check here, but line 513 sets it without one and
            // would throw if it were null.
            if (GroupCompose != null) GroupCompose.Visible = false;
            GroupCompose.Visible = false;
            UpdateIncomingControls(message);
        }

        private void UpdateIncomingControls(IMelvimexIncomingMessage message)
        {
            UpdateLogInOutButtons(message?.Account);
            UpdateAttachFileButton(default);
        }

        /// <summary>
        /// The account state picks one of three layouts. Logged in: settings shown, logout shown
        /// unless the account is delegated. Valid but not logged in: login and settings shown. Null
        /// or invalid: all three hidden.
        /// </summary>
        private void UpdateLogInOutButtons(IMelvimexAccount account)
        {
            try
            {
                if (ButtonLogin is null || ButtonLogout is null || ButtonSettings is null)
                    return;

                if (account is not null && account.IsLoggedIn)
                {
                    ButtonLogout.Visible = !account.IsDelegated;
                    ButtonLogin.Visible = false;
                    ButtonSettings.Visible = true;
                }
                else if (account is not null && account.IsValidAccount)
                {
                    ButtonLogout.Visible = false;
                    ButtonLogin.Visible = true;
                    ButtonSettings.Visible = true;
                }
                else
                {
                    ButtonLogout.Visible = false;
                    ButtonLogin.Visible = false;
                    ButtonSettings.Visible = false;
                }

            }
            catch (Exception e)
            {
                _melvimexLogReporter?.LogException(e, ELogLevel.Error, account);
            }
        }
        
        private void UpdateNoMessage()
        {
            if (!IsInitialized)
                return;

            GroupCompose.Visible = false;
            ButtonLogout.Visible = false;
            ButtonLogin.Visible = false;
            ButtonSettings.Visible = false;
        }

        /// <summary>
        /// These buttons are hidden, not just disabled. Nothing in this class sets them visible
        /// again.
        /// </summary>
        private void UpdateDLPOnlyMode()
        {
            ButtonAddFile.Visible = false;
            ButtonAddAttachment.Visible = false;
            ButtonAddFolder.Visible = false;
            ButtonAddressBook.Visible = false;
            ButtonWizards.Visible = false;
        }
        
        private void Updater_UpdateStatusChanged(object sender, Updater.EUpdateStatus e) => UpdateUpdateButton();
        
        /// <summary>
        /// Status maps to the glyph shown. CannotUpdate hides the button entirely.
        /// </summary>
        private void UpdateUpdateButton()
        {
            switch (Updater.Status)
            {
                case Updater.EUpdateStatus.Unknown:
                    ButtonUpdate.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_update_s;
                    ButtonUpdate.Visible = true;
                    break;

                case Updater.EUpdateStatus.CannotUpdate:
                    ButtonUpdate.Visible = false;
                    break;

                case Updater.EUpdateStatus.UpdateAvaiable:
                    ButtonUpdate.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_outdated_s;
                    ButtonUpdate.Visible = true;
                    break;

                case Updater.EUpdateStatus.UpToDate:
                    ButtonUpdate.Glyph = global::Melvimex.OfficePlugin.Properties.Resources.icn_melvimex_updated_s;
                    ButtonUpdate.Visible = true;
                    break;
            }
        }

        #endregion
    }
}
