/*
 * Keeps an account's user settings in step with a backend settings API. The constructor builds
 * each setting object from its resolved key, registers them in one lookup list, hooks the
 * account's and its own change events, and starts a timer that reloads the settings periodically.
 * LoadSettingsAsync fetches the server's user settings, copies matching entries into the local
 * objects, resets absent ones to default, applies a DLP-only override, and raises a change event
 * when anything differed. Writes go through SetSettingAsync followed by a reload, and a one-time
 * migration copies older flags from the account's config into backend settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Accounts;
using Melvimex.Collections;
using Melvimex.Common;
using Melvimex.Common.Model;
using Melvimex.Common.Model.Contracts;
using Melvimex.Common.Types;
using Melvimex.Communication;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Settings.User;
using Melvimex.Communication.Api;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Time.Extensions;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Http;
using ELogLevel = Melvimex.Common.Types.ELogLevel;

namespace Melvimex.Internal.Models
{
    public class MelvimexAccountSettings : MelvimexBase, Interfaces.IMelvimexAccountSettings
    {
        private readonly IMelvimexAccount _account;
        /// <summary>
        /// Lookup list searched by key in SetSetting and LoadSettingsAsync; a setting not listed
        /// here is never matched against server entries or written by SetSetting.
        /// </summary>
        private readonly List<IMelvimexAccountSetting> _settings;
        /// <summary>
        /// While false, every AccountSettings change on the account starts another migration
        /// attempt.
        /// </summary>
        private bool _migrationDone;
        private Timer? _refreshTimer;
        /// <summary>
        /// One-shot flag consumed by MelvimexAccountSettings_PropertyChanged: set just before a
        /// MelvimexAccountSettings event so that event calls SetSyncItemsDelay once, then cleared.
        /// </summary>
        private bool _updateSyncSentItemsSetting;

        public MelvimexAccountSettingBool AddSignatureToReply { get; }
        public MelvimexAccountSettingBool CollectNonMelvimexLogInfo { get; }
        public MelvimexAccountSettingBool EnableMelvimexOnBusinessRuleTrigger { get; }
        public MelvimexAccountSettingBool MonitorAllMessages { get; }
        public MelvimexAccountSettingBool ReverseMessageOrdering { get; }
        public MelvimexAccountSettingBool SaveSentMessagesUnencrypted { get; }
        public MelvimexAccountSettingBool SaveInboxMessagesUnencrypted { get; }
        public MelvimexAccountSettingBool EnableMelvimexOnNewMessage { get; }
        public MelvimexAccountSettingBool SyncSentItemsThisAccount { get; }
        public MelvimexAccountSettingStringDictionary TutorialsShown { get; }

        public MelvimexAccountSettings(IMelvimexAccount account)
        {
            _migrationDone = false;
            _updateSyncSentItemsSetting = false;

            CollectNonMelvimexLogInfo = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.CollectNonMelvimexLogInfo));
            EnableMelvimexOnBusinessRuleTrigger = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.EnableMelvimexOnBusinessRuleTrigger));
            MonitorAllMessages = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.MonitorAllMessages));
            SaveSentMessagesUnencrypted = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.SaveSentMessagesUnencrypted));
            SaveInboxMessagesUnencrypted = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.SaveInboxMessagesUnencrypted));
            EnableMelvimexOnNewMessage = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.EnableMelvimexOnNewMessage));
            ReverseMessageOrdering = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.ReverseMessageOrdering));
            AddSignatureToReply = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.AddSignatureToReply));
            TutorialsShown = new MelvimexAccountSettingStringDictionary(AccountSettingKeyResolver.GetName(EAccountSetting.TutorialsShown));
            SyncSentItemsThisAccount = new MelvimexAccountSettingBool(AccountSettingKeyResolver.GetName(EAccountSetting.SyncSentItemsThisAccount));

            _account = account;
            _account.PropertyChanged += Account_PropertyChanged;
            // Listening to its own events lets the sync-delay handler react to every
            // MelvimexAccountSettings event this class raises.
            PropertyChanged += MelvimexAccountSettings_PropertyChanged;

            _settings = new List<IMelvimexAccountSetting>
            {
                CollectNonMelvimexLogInfo,
                EnableMelvimexOnBusinessRuleTrigger,
                MonitorAllMessages,
                SaveSentMessagesUnencrypted,
                SaveInboxMessagesUnencrypted,
                EnableMelvimexOnNewMessage,
                ReverseMessageOrdering,
                TutorialsShown,
                AddSignatureToReply,
                SyncSentItemsThisAccount
            };

            // The due time and period come from two separate Randomize calls, so they can differ.
            // Reloads can start before LoadSettings is called; LoadSettingsAsync returns early
            // until the account is logged in.
            _refreshTimer = new Timer(CallbackGetSettings,
                                      null,
                                      Common.Resources.SettingsRefreshPeriod.Randomize(.25),
                                      Common.Resources.SettingsRefreshPeriod.Randomize(.25));
        }

        public override async Task Close()
        {
            if (_refreshTimer != null)
            {
                // Nulling the field makes a second Close skip the dispose.
                _refreshTimer.Dispose();
                _refreshTimer = null;
            }

            await base.Close();
        }

        public void LoadSettings()
        {
            // Task.Run with a Task-returning lambda unwraps the inner task, so Wait blocks until
            // the whole async load ends, and the load's continuations run on pool threads instead
            // of the blocked caller's context.
            var t = Task.Run(() =>
            {
                return LoadSettingsAsync();
            });
            t.Wait();
        }

        public void SaveSetting(IMelvimexAccountSetting setting)
        {
            // Accounts with a delegate never write settings; otherwise the write and reload run in
            // the background and this method returns at once.
            if (!_account.HasDelegate)
            {
                RunAndForget(async () =>
                {
                    await SetSettingAsync(setting);
                    await LoadSettingsAsync(setting);
                });
            }
        }

        public bool SetSetting<T>(string key, T value, bool asDefault)
        {
            // Succeeds only when the key maps to a setting of exactly type T and something
            // changes. Example: a bool setting with Value true, Default true, not forced;
            // SetSetting(key, true, false) has equal values but a different default flag, so it
            // proceeds and the write becomes a Put instead of a Delete.
            if (!_account.HasDelegate
                && _settings.Find(s => s.Key == key) is MelvimexAccountSettingBase<T> setting
                && (!setting.Value.Equals(value) || (setting.Default != asDefault && !setting.Forced)))
            {
                // The local value changes before the background write, so callers see it at once;
                // true is returned even if the server write later fails, in which case the
                // following reload restores what the server holds.
                setting.Value = value;
                setting.Default = asDefault;

                RunAndForget(async () =>
                {
                    await SetSettingAsync(setting);
                    await LoadSettingsAsync(setting);
                });

                return true;
            }

            return false;
        }

        private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.AccountSettings)
            {
                RunAndForget(async () =>
                {
                    await LoadSettingsAsync();
                    // The flag is set before the event is raised so that
                    // MelvimexAccountSettings_PropertyChanged calls SetSyncItemsDelay once for this
                    // reload.
                    _updateSyncSentItemsSetting = true;
                    // This raise happens after the reload finishes, so listeners see the fresh
                    // values.
                    OnPropertyChanged(EPropertyChanged.MelvimexAccountSettings);
                });

                // Migration is retried on each AccountSettings change until _migrationDone is set.
                if (!_migrationDone)
                {
                    RunAndForget(() =>
                    {
                        return MigrateSettingsAsync();
                    });
                }
            }

            if (e.ChangedProperty == EPropertyChanged.SyncSentItems)
            {
                // Re-raised as a settings change when there is no sub-property or the sub-property
                // is MelvimexAccountSettings; the sync flag is not set, so this path does not call
                // SetSyncItemsDelay.
                if (e.ChangedSubProperty == null ||
                    e.ChangedSubProperty.ChangedProperty == EPropertyChanged.MelvimexAccountSettings)
                {
                    OnPropertyChanged(EPropertyChanged.MelvimexAccountSettings);
                }
            }
        }

        private void CallbackGetSettings(object ignore)
        {
            RunAndForget(() =>
            {
                return LoadSettingsAsync();
            });
        }

        private async Task<bool> MigrateSettingAsync(bool userSettingIsOn, MelvimexAccountSettingBool accountSetting)
        {
            // Writes only when the old local flag is on, the backend value is off, and the backend
            // value is still default. Example: DecryptSentMessages true while
            // SaveSentMessagesUnencrypted is false and default gives value true, non-default, then
            // a Put. Any other case writes nothing and returns true so migration continues.
            if (userSettingIsOn != accountSetting.Value
                && userSettingIsOn
                && accountSetting.Default)
            {
                accountSetting.Value = userSettingIsOn;
                accountSetting.Default = false;

                return await SetSettingAsync(accountSetting);
            }
            else
            {
                return true;
            }
        }

        private async Task MigrateSettingsAsync()
        {
            try
            {
                await LoadSettingsAsync();

                if (!_account.Config.UseBackendSettings
                    && !_account.HasDelegate)
                {
                    var migrationSuccesssful = true;
                    // The && short-circuits, so after the first failed write the remaining
                    // settings are not attempted and UseBackendSettings stays false, letting a
                    // later AccountSettings change retry.
                    migrationSuccesssful = migrationSuccesssful && await MigrateSettingAsync(_account.Config.DecryptSentMessages, SaveSentMessagesUnencrypted);
                    migrationSuccesssful = migrationSuccesssful && await MigrateSettingAsync(_account.Config.AlwaysEnableMelvimex, EnableMelvimexOnNewMessage);
                    // MonitorAllMessages migrates from the negation of DefaultMessageSecured.
                    migrationSuccesssful = migrationSuccesssful && await MigrateSettingAsync(!_account.Config.DefaultMessageSecured, MonitorAllMessages);
                    migrationSuccesssful = migrationSuccesssful && await MigrateSettingAsync(_account.Config.EnableMelvimexWhenBRIsTriggered, EnableMelvimexOnBusinessRuleTrigger);
                    if (migrationSuccesssful)
                    {
                        _account.Config.UseBackendSettings = true;
                        _migrationDone = true;
                    }

                    // Reloads after the attempt whether or not it succeeded.
                    RunAndForget(() =>
                    {
                        return LoadSettingsAsync();
                    });
                }

                // Also marks migration done when the config already used backend settings, so it
                // is not attempted again.
                _migrationDone = _account.Config.UseBackendSettings || _migrationDone;

                // Tutorials move over only while the backend entry is default; the local
                // dictionary is cleared only after a successful write, so a failed write keeps it.
                if (TutorialsShown.Default)
                {
                    TutorialsShown.Value = _account.Config.Tutorials;
                    TutorialsShown.Default = false;

                    var result = await SetSettingAsync(TutorialsShown);
                    if (result)
                    {
                        _account.Config.Tutorials = new SerializableStringDictionary();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; flags not yet set stay unset, so the next
                // AccountSettings change retries.
                _melvimexLogReporter.LogException(ex, ELogLevel.Error);
            }
        }

        private async Task LoadSettingsAsync()
        {
            // No request for delegate accounts or accounts not logged in, and then no change event
            // is raised.
            if (_account == null || _account.HasDelegate || _account.ConnectionStatus != ConnectionStatus.LoggedIn)
            {
                return;
            }

            var response = await Melvimex.Common.MelvimexCore.Get<IApiService>().Request((ApiClient apiClient) =>
            {
                return apiClient.Settings.User.Get();
            }, _account);

            var hasAnySettingChanged = false;
            if (response.HasOKContent())
            {
                response.ContentOK.Settings.Map(s =>
                {
                    var setting = _settings.Find((c) => c.Key == s.KeyName);
                    if (setting != null)
                    {
                        // Compared before overwriting. Default is derived from Forced.HasValue: a
                        // server entry with Forced false gives Forced false and Default true; one
                        // with Forced absent gives Forced false and Default false.
                        hasAnySettingChanged = hasAnySettingChanged ||
                            setting.ValueString != s.ValueData ||
                            setting.Forced != s.Forced.GetValueOrDefault() ||
                            setting.Default != s.Forced.HasValue;

                        setting.ValueString = s.ValueData;
                        setting.Forced = s.Forced.GetValueOrDefault();
                        setting.Default = s.Forced.HasValue;
                        setting.Loaded = true;

                        // Applied after the server values and the change check, so in DLP-only
                        // mode the override wins over the server value.
                        UpdateSettingForDLP(setting);
                    }
                });

                // Server entries are matched by key; local settings with no entry are reset via
                // SetDefault, whose bool result counts as a change. A response without OK content
                // leaves every setting untouched.
                _settings
                    .Where(s => !response.ContentOK.Settings.Any(x => x.KeyName == s.Key))
                    .Map(settings =>
                    {
                        hasAnySettingChanged = settings.SetDefault() || hasAnySettingChanged;
                    });
            }

            if (hasAnySettingChanged)
            {
                OnPropertyChanged(EPropertyChanged.MelvimexAccountSettings);
            }
        }

        private void UpdateSettingForDLP(IMelvimexAccountSetting setting)
        {
            // Returns only when the configuration is explicitly false; if CurrentValue is null the
            // lifted comparison is false, so the override still applies.
            if (SystemConfigurationFacade.CurrentValue?.PluginInDLPOnlyMode == false)
            {
                return;
            }

            if (setting.Key == AccountSettingKeyResolver.GetName(EAccountSetting.EnableMelvimexOnNewMessage) ||
                setting.Key == AccountSettingKeyResolver.GetName(EAccountSetting.EnableMelvimexOnBusinessRuleTrigger))
            {
                setting.ValueString = "false";
                setting.Forced = true;
                setting.Default = true;
            }
        }

        private async Task<bool> SetSettingAsync(IMelvimexAccountSetting setting)
        {
            var result = false;
            if (!_account.HasDelegate)
            {
                // A default setting is removed on the server by deleting its key instead of
                // storing a value.
                if (setting.Default)
                {
                    var response = await Melvimex.Common.MelvimexCore.Get<IApiService>().Request((ApiClient apiClient) =>
                    {
                        return apiClient.Settings.User.Delete(setting.Key);
                    }, _account);

                    result = response.IsOK;
                }
                else
                {
                    var response = await Melvimex.Common.MelvimexCore.Get<IApiService>().Request((ApiClient apiClient) =>
                    {
                        // The Put sends only the key and value string; the forced flag is not
                        // sent.
                        var request = new PutRequestParameter()
                        {
                            Settings = new List<EntitySetting>()
                            {
                                new EntitySetting()
                                {
                                    KeyName = setting.Key,
                                    ValueData = setting.ValueString
                                }
                            }
                        };

                        return apiClient.Settings.User.Put(request);
                    }, _account);

                    result = response.IsOK;
                }
            }

            // Stays false for delegate accounts or when the request is not OK.
            return result;
        }

        private async Task LoadSettingsAsync(IMelvimexAccountSetting setting)
        {
            // The flag is set before the event so the handler calls SetSyncItemsDelay for this
            // change.
            if (setting.Key == AccountSettingKeyResolver.GetName(EAccountSetting.SyncSentItemsThisAccount))
            {
                _updateSyncSentItemsSetting = true;
            }

            // Raised before the reload so listeners see the locally set value at once; the reload
            // may raise a second event if server values differ.
            OnPropertyChanged(EPropertyChanged.MelvimexAccountSettings);

            await LoadSettingsAsync();
        }

        private void MelvimexAccountSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.ChangedProperty == EPropertyChanged.MelvimexAccountSettings && _updateSyncSentItemsSetting)
            {
                // Cleared before calling SetSyncItemsDelay, so an event raised during that call
                // does not run it again.
                _updateSyncSentItemsSetting = false;
                _account.SetSyncItemsDelay();
            }
        }
    }
}
