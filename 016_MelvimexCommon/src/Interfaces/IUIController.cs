/*
 * Declares the UI surface other code calls for confirmations, warnings, pickers, login prompts and
 * panes. Answers come back as bool, nullable bool, a Windows Forms DialogResult, chosen paths or
 * strings, and the SAML prompts return a task. Most model arguments are typed object, so the
 * compiler does not check what callers pass. The sign pane has both a call in,
 * ToggleMelvimexSignPane, and an event out, MelvimexSignPaneToggle, which carries ToggleEventArgs.
 */
namespace Melvimex.Common.Interfaces
{
    #region References
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Melvimex.Accounts;
    using Melvimex.Common.Model;
    using Melvimex.Core.Account.Model.Contracts;
    using Melvimex.Internal.Account.Model;
    #endregion

    /// <summary>
    /// The add-in's dialogs, warnings and panes, shown on the UI thread.
    /// </summary>
    public interface IUIController
    {
        /// <summary>
        /// Carries ToggleEventArgs, whose Enable is true to show, false to hide and null to flip
        /// the pane.
        /// </summary>
        event EventHandler<ToggleEventArgs> MelvimexSignPaneToggle;

        /// <summary>
        /// A plain EventArgs, so handlers get nothing beyond the sender.
        /// </summary>
        event EventHandler<EventArgs> ShowReadingPaneButtonClicked;

        bool CanToggleSignPane { get; set; }

        /// <summary>
        /// The generic overload returns what work returns, so a caller can read UI state and get
        /// the value back.
        /// </summary>
        void RunOnUIThread(Action work);
        TResult RunOnUIThread<TResult>(Func<TResult> work);
        void ShowAccessRightChallange(object access);
        void ShowAccountOverviewDialog(object currentAccount, bool addNewAccount, bool isFirstTime);
        void ShowAlert(string message, bool isSuccess);
        bool ShowAlertForDisabled(string message, bool updateAvailable);
        void ShowBusyDecryptingToast(bool showDialog, object incomingMessage, int attachedFileCount = 0);
        bool ShowCancelScheduledRevokeWarning();
        void ShowCannotReplyForwardRetractedMessage();
        void ShowCannotReplyOrForwardSpecialMessage();
        void ShowCloseWarning(IEnumerable<object> uploading, IEnumerable<object> downloading);
        DialogResult ShowCompleteSecurityRights(object message);
        bool ShowDeleteWarning(bool isScheduled);
        /// <summary>
        /// Takes a WPF Window and answers with a nullable bool, while most dialogs here answer with
        /// a Windows Forms DialogResult.
        /// </summary>
        bool? ShowDialogWithParent(System.Windows.Window window, bool isModal = true);
        bool ShowDisableWithAttachments(int count);
        bool ShowDisableWithForward();
        bool ShowDisableWithMelvimexSignSession(int count);
        void ShowFileCountWarning();
        DialogResult ShowFileSizeToLargeForSecureEmailWarning(string fileName, double fileSizeInMb, double maxFileSizeInMb);
        DialogResult ShowFilesNotAllSecuredWarning(IEnumerable<string> notSecureFiles, IEnumerable<string> notSendFiles);
        void ShowGeneralSettingsDialog();
        void ShowHumanErrorActionsDialog(object melvimexMessage);
        DialogResult ShowInUseFileError(string name);
        string ShowInputMessageBox(string input, string title, string description, string OkButtonText);
        DialogResult ShowInvalidEnvelopeDialog();
        /// <summary>
        /// isModal defaults to false here, unlike ShowDialogWithParent, and the returned
        /// ILoginDialog lets the caller keep hold of the dialog.
        /// </summary>
        ILoginDialog ShowLoginDialog(object interaction, LoginInteractionStage accountLoginStage, bool isModal = false);
        void ShowLogoutConfirmation();
        void ShowMessageExpirationDialog(object messageWrapper);
        void ShowOriginalMessage(object zivIncomingMessage);
        void ShowReadingPane();
        void ShowRecipient2FADialog(object melvimexIncomingConversation, object participantWrapper);
        DialogResult ShowReplyAccessWarning(object message);
        bool ShowRevokeWarning(bool isScheduled);
        /// <summary>
        /// Both SAML prompts return a task of string, so callers await the answer instead of
        /// blocking on it.
        /// </summary>
        Task<string> ShowSamlDialog(object interaction);
        Task<string> ShowSamlPasswordDialog(object interaction);
        string ShowSaveFileAsDialog(string fileName);
        IEnumerable<string> ShowSelectFilesToAttachDialog();
        IEnumerable<string> ShowSelectFolderToAttachDialog(bool multiSelect);
        void ShowSendFailedDialog(object message);
        void ShowSharedAddressBook(object account, object message, string searchBoxText = "");
        void ShowSignOverviewDialog(object account);
        /// <summary>
        /// Returns object, like many parameters here, so callers cast the result.
        /// </summary>
        object ShowTotalAttachmentSizeTooLargeForNonMelvimex(object filesToAttach, double sizeOfAttachmentsNonQuoteEmail);
        void ShowTroubleshootWizard();
        bool ShowTutorialWizard(bool firstTime = true, Tutorials? tutorial = null, bool modal = true, object account = null);
        DialogResult ShowUnauthorizedFileAccessWarning(string name);
        DialogResult ShowUnknownFileError(string name);
        void ShowUnknownSendingError();
        bool ShowUnrevokeWarning();
        void ShowUpdateNotFound();
        void ShowUpdateNotPossible();
        DialogResult ShowUpdatePerformDialog();
        void ShowUpdateUptoDate();
        void ShowUserSettingsDialog(object account);
        /// <summary>
        /// enable takes the nullable form of ToggleEventArgs.Enable, and its default is null.
        /// </summary>
        void ToggleMelvimexSignPane(bool? enable = null);
        DialogResult TroubleShootLogWarning();
        void ShowContactDetailsDialog(object contact, object book, object recipient = null);
    }
}
