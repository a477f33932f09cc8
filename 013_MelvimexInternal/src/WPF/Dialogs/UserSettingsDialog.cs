/*
 * Shows and edits the settings of one account. The constructor loads the account's settings, wraps
 * each one for binding on the dialog's dispatcher, and wraps the account's status flags. It then
 * builds the UI, fills the sent-folder list and subscribes to the account's change events. Adding
 * or removing a folder changes Account.Config.SentItemFolders, and UpdateSentFolders then rebuilds
 * the shown list and saves the configuration. Sync status events update both the account and the
 * dialog's flags, and the subscription ends when the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Configuration.UserConfiguration;
using Melvimex.Core.Config;
using Melvimex.Folders;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Provider;

namespace Melvimex.Internal.WPF.Dialogs {

    public partial class UserSettingsDialog : MelvimexDialogBase {

        /// <summary>
        /// One row of SentFolders. ID is the stored folder id and Name is the name the folder store
        /// returns for it.
        /// </summary>
        public class FolderData {

            public string ID { get; set; }

            public string Name { get; set; }

        }

        /// <summary>
        /// Read from the system configuration on each get. The same flag is passed to the
        /// SyncSentItemsThisAccount wrapper.
        /// </summary>
        public bool ShowSyncSentItemsSetting { get { return SystemConfigurationFacade.CurrentValue.SyncSentItemsWithBackend; } }

        /// <summary>
        /// Both services are used only by UpdateSentFolders: one resolves folder names and the
        /// other saves the account configuration.
        /// </summary>
        private readonly IFolderStore _folderStore = MelvimexCore.Get<IFolderStore>();
        private readonly IUserConfigurationManager _userConfigurationManager = MelvimexCore.Get<IUserConfigurationManager>();

        public UserSettingsDialog(IMelvimexAccount account) : base() {

            // Any exception below is logged and not rethrown, so the constructor returns with only
            // the steps before the failure done.
            try {

                Account = account;
                // Loaded before the wrappers are built, so each wrapper starts from the stored
                // value.
                Account.Settings.LoadSettings();

                EnableMelvimexOnNewMessage = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.EnableMelvimexOnNewMessage);

                SaveSentMessagesUnencrypted = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.SaveSentMessagesUnencrypted);

                SaveInboxMessagesUnencrypted = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.SaveInboxMessagesUnencrypted);

                EnableMelvimexOnBusinessRuleTrigger = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.EnableMelvimexOnBusinessRuleTrigger);

                CollectNonMelvimexLogInfo = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.CollectNonMelvimexLogInfo);

                ReverseMessageOrdering = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.ReverseMessageOrdering);

                AddSignatureToReply = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.AddSignatureToReply);

                // Unlike the other settings, this wrapper also gets the system-wide sync flag as
                // an extra argument.
                SyncSentItemsThisAccount = new MelvimexSettingWrapper(Account.Settings, Dispatcher, Account.Settings.SyncSentItemsThisAccount, SystemConfigurationFacade.CurrentValue.SyncSentItemsWithBackend);

                // These wrappers copy the account's state once. Only the two sync flags are
                // changed later, by Account_PropertyChanged.
                HasDelegate = new NotifyWrapper<bool>(account.HasDelegate, Dispatcher);

                IsLoggedIn = new NotifyWrapper<bool>(account.IsLoggedIn, Dispatcher);

                IsSyncingThisAccount = new NotifyWrapper<bool>(account.IsSyncingSentItems, Dispatcher);

                // Only a SentItemsFolderError event sets this, and the next Syncing or Synced event clears
                // it.
                IsSyncedWithError = new NotifyWrapper<bool>(false, Dispatcher);

                // The properties have no change notification, so the wrappers are created before
                // InitializeComponent to be set when the bindings first read them.
                InitializeComponent();
                InitBase();

                // This also saves the configuration through the user configuration manager, even
                // when nothing has changed yet.
                UpdateSentFolders();

                // Removed again in MelvimexDialogBase_Closing, so the account keeps no reference to
                // a closed dialog.
                Account.PropertyChanged += Account_PropertyChanged;

                // Lets Enter or Space on the focused add control pick a folder, as HandleKeyDown
                // shows.
                PreviewKeyDown += HandleKeyDown;

            } catch (Exception ex) {

                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        public IMelvimexAccount Account { get; }

        public MelvimexSettingWrapper AddSignatureToReply { get; }

        public MelvimexSettingWrapper EnableMelvimexOnNewMessage { get; }

        public MelvimexSettingWrapper EnableMelvimexOnBusinessRuleTrigger { get; }

        public MelvimexSettingWrapper CollectNonMelvimexLogInfo { get; }

        public MelvimexSettingWrapper SaveSentMessagesUnencrypted { get; }

        public NotifyWrapper<bool> IsLoggedIn { get; }
        public NotifyWrapper<bool> HasDelegate { get; }
        public NotifyWrapper<bool> IsSyncedWithError { get; }
        public NotifyWrapper<bool> IsSyncingThisAccount { get; }

        public MelvimexSettingWrapper ReverseMessageOrdering { get; }

        public MelvimexSettingWrapper SaveInboxMessagesUnencrypted { get; }

        public ObservableCollection<FolderData> SentFolders { get; } = new ObservableCollection<FolderData>();

        public MelvimexSettingWrapper SyncSentItemsThisAccount { get; }

        public string TextToDisplayWhenNotSyncing {
            get {

                // Three values count as never synced: null, the MelvimexDateOfStart marker and
                // default(DateTime). Any other value is shown converted to local time.
                if (Account?.Config.LastSentItemsSyncCheck != null && Account?.Config.LastSentItemsSyncCheck != Melvimex.Common.Resources.MelvimexDateOfStart && Account?.Config.LastSentItemsSyncCheck != default(DateTime)) {
                    // The stored time is converted to local time and put into the localized text.
                    return string.Format(ResourceProvider.GetString("melvimexSettingTextToDisplayNotSyncing_Text"), Account?.Config.LastSentItemsSyncCheck.ToLocalTime());
                } else {
                    return ResourceProvider.GetString("melvimexSettingTextToDisplayNeverSynced_Text");
                }
            }
        }

        #region Internal events

        /// <summary>
        /// Reacts only to SyncingChanged events whose data is a SyncStatus, and only to the three
        /// cases below. Any other property or status changes nothing.
        /// </summary>
        private void Account_PropertyChanged(object sender, Melvimex.Common.Model.PropertyChangedEventArgs e) {

            if (e.ChangedProperty == EPropertyChanged.SyncingChanged) {

                object syncChange = e.ChangedData;

                if (syncChange is SyncStatus syncStatus) {
                    switch (syncStatus) {
                        case SyncStatus.Syncing:

                            // The account flag is set along with the wrapper, so a dialog opened
                            // later starts from the current state.
                            Account.IsSyncingSentItems = true;
                            IsSyncingThisAccount.Value = true;
                            IsSyncedWithError.Value = false;

                            break;

                        case SyncStatus.Synced:

                            Account.IsSyncingSentItems = false;
                            IsSyncingThisAccount.Value = false;
                            IsSyncedWithError.Value = false;

                            break;

                        case SyncStatus.SentItemsFolderError:

                            Account.IsSyncingSentItems = false;
                            IsSyncingThisAccount.Value = false;
                            IsSyncedWithError.Value = true;

                            break;
                    }
                }
            }
        }

        #endregion Internal events

        #region UI events

        private void AddFolderButton_Click(object sender, RoutedEventArgs e) {

            // The folder picker gets the account's original email address. A null result means no
            // folder was chosen, and nothing changes.
            string folderId = _melvimexPluginCaller.PickFolder(Account.EmailAddress.Original);

            if (folderId != null) {

                Account.Config.SentItemFolders.Add(folderId);

                UpdateSentFolders();
            }
        }

        /// <summary>
        /// Closing does no separate save here, because each folder change was already saved by
        /// UpdateSentFolders.
        /// </summary>
        private void Enter_Button_Click(object sender, EventArgs e) {

            Close();
        }

        /// <summary>
        /// The remove icon's Tag holds the folder id of its row. Clicks from other senders or tags
        /// are ignored.
        /// </summary>
        private void FolderItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {

            if (sender is MaterialDesignThemes.Wpf.PackIcon packIcon) {

                if (packIcon.Tag is string folder) {

                    Account.Config.SentItemFolders.Remove(folder);

                    UpdateSentFolders();
                }
            }
        }

        #endregion UI events

        /// <summary>
        /// Rebuilds SentFolders from the configured folder ids. Each name is fetched through
        /// AddinCallWrapper.WaitCall, and ids whose name is null are left out of the list but stay
        /// in the configuration. For example, with ids [a, b] where b has no name, only a is shown,
        /// while both ids are kept and saved.
        /// </summary>
        private void UpdateSentFolders() {

            var config = Account.Config.SentItemFolders;

            var sentFolders = config.Select(f => new FolderData() {

                Name = AddinCallWrapper.WaitCall(() => _folderStore.GetFolderNames(f)),
                ID = f,

            }).Where(f => f.Name != null);

            // The query above is lazy. The names are fetched only here, when Map adds each row
            // after the list has been cleared.
            SentFolders.Clear();
            sentFolders.Map(SentFolders.Add);

            // Saves the account configuration, including any folder just added or removed.
            _userConfigurationManager.Update(Account.Config, Account);
        }

        private void MelvimexDialogBase_Closing(object sender, CancelEventArgs e) {

            // Balances the subscription made in the constructor.
            Account.PropertyChanged -= Account_PropertyChanged;
        }

        /// <summary>
        /// Enter or Space while circularBorder has focus works like AddFolderButton_Click. Other
        /// keys, or a key press while another control has focus, do nothing here.
        /// </summary>
        private void HandleKeyDown(object sender, KeyEventArgs e) {

            if (e.Key == Key.Enter || e.Key == Key.Space) {

                if (circularBorder.IsFocused) {

                    string folderId = _melvimexPluginCaller.PickFolder(Account.EmailAddress.Original);

                    if (folderId != null) {

                        Account.Config.SentItemFolders.Add(folderId);

                        UpdateSentFolders();
                    }
                }
            }
        }
    }
}
