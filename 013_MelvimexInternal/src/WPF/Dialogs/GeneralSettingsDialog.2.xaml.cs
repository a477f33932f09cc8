/*
 * Builds a settings dialog from the live system configuration, lets the user edit and filter the
 * entries, and writes back only the changed ones on Save. The constructor creates one Setting<T>
 * per entry. These are a backend choice, matched against a fixed table of endpoint sets, a culture
 * choice, and one entry per property of ISystemConfigurationInSettings, found by reflection.
 * Editing only changes a Setting's wrapped Value. Save calls each changed setter, which writes
 * into the live configuration object, copies those properties into
 * SystemConfigurationManager.Change, and then runs queued close actions such as signing out every
 * account. Choosing a backend pushes its endpoints into the other settings by SettingName, so
 * those entries must exist and be saved after the backend entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Collections;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Configuration;
using Melvimex.Internal.Models;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.WPF.Custom;
using Melvimex.Internal.WPF.Wrappers;
using Melvimex.Localization.Manager;
using Melvimex.Presentation;
using Control = System.Windows.Controls.Control;
using MessageBox = System.Windows.Forms.MessageBox;

namespace Melvimex.Internal.WPF.Dialogs
{
    /// <summary>
    ///     Interaction logic for GeneralSettingsDialog.xaml
    /// </summary>
    public partial class GeneralSettingsDialog : MelvimexDialogBase
    {
        /// <summary>
        /// Named endpoint sets. The constructor shows the key whose ten fields all equal the
        /// current configuration. For QA only the sign URL, port, HTTPS flag, island id and
        /// fallback hosts are read from here. SetConfigForQA writes branch-based URLs that differ
        /// from this entry, so a saved QA setup reopens as "Custom".
        /// </summary>
        private readonly Dictionary<string, MelvimexURLs> _backends = new Dictionary<string, MelvimexURLs>
        {
            {
                "COM", new MelvimexURLs(
                    "https://app.prod-host.example/api/",
                    "https://sign.prod-host.example/",
                    "https://app.prod-host.example/",
                    "wss://app.prod-host.example/api/ws/",
                    "https://collector.prod-host.example",
                    443,
                    true,
                    "prod-host.example",
                    "app-ipv4.prod-host.example",
                    "sign-ipv4.prod-host.example")
            },
            {
                "ORG", new MelvimexURLs(
                    "https://app.test-host.example/api/",
                    "https://sign.test-host.example/",
                    "https://app.test-host.example/",
                    "wss://app.test-host.example/api/ws/",
                    "https://collector.test-host.example",
                    443,
                    true,
                    "test-host.example",
                    "app-ipv4.test-host.example",
                    "sign-ipv4.test-host.example")
            },
            {
                "LOCAL", new MelvimexURLs(
                    "http://localhost:18080/api/",
                    "https://sign.test-host.example/",
                    "http://localhost:3000/",
                    "ws://localhost:18080/api/ws/",
                    "http://localhost",
                    9090,
                    false,
                    "test-host.example",
                    "app-ipv4.test-host.example",
                    "sign-ipv4.test-host.example")
            },
            {
                "QA", new MelvimexURLs(
                    string.Empty,
                    "https://sign.test-host.example/",
                    string.Empty,
                    string.Empty,
                    string.Empty,
                    8085,
                    true,
                    "test-host.example",
                    string.Empty,
                    string.Empty)
            }
        };
        /// <summary>
        /// Holds mixed Setting&lt;T&gt; instances in insertion order: Backend, then Culture
        /// overwrite, then the reflected configuration properties. Save depends on Backend coming
        /// before the endpoint entries it fills.
        /// </summary>
        private readonly ObservableCollection<ISetting> _settings;
        /// <summary>
        /// Work deferred until settings are persisted, filled by whensaved callbacks such as
        /// LogoutAll. Each Save that sees a changed backend adds another entry.
        /// </summary>
        private readonly List<Func<Task>> _onCloseActions = new List<Func<Task>>();
        /// <summary>
        /// Setters write straight into CurrentValue. Save then reads the changed properties back
        /// from it to hand to the configuration manager.
        /// </summary>
        private readonly IOptionsMonitor<SystemConfiguration> _systemConfiguration;
        protected readonly IMelvimexResourceProvider _melvimexResourceProvider;

        public ObservableCollection<ISetting> Settings
        {
            get { return _settings; }
        }

        public GeneralSettingsDialog()
            : base()
        {
            _settings = new ObservableCollection<ISetting>();
            _systemConfiguration = MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>();
            _melvimexResourceProvider = MelvimexCore.Get<IMelvimexResourceProvider>();

            // Display strings take the form "EnglishName - (Name)", e.g. "German (Germany) -
            // (de-DE)". The invariant culture has an empty Name and is left out.
            var cultureList = new List<string>();
            foreach (var item in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (!string.IsNullOrWhiteSpace(item.Name) && !string.IsNullOrWhiteSpace(item.EnglishName))
                {
                    cultureList.Add($"{item.EnglishName} - ({item.Name})");
                }
            }

            cultureList.Sort();
            // "Default" is inserted after sorting so it always stays first instead of being sorted
            // among the culture names.
            cultureList.Insert(0, "Default");

            // The lazy prefix stops at the first " - (", so group 1 is the text inside the last
            // parentheses. For "German (Germany) - (de-DE)" it is "de-DE".
            var matcher = new Regex(@"^.*? - \((.*?)\)$");
            var culture = _systemConfiguration.CurrentValue.CultureOverwrite;
            // Maps the stored culture name back to its display string by searching for "(name)".
            // Find returns null when no entry contains it.
            culture = string.IsNullOrWhiteSpace(culture) ? "Default" : cultureList.Find(v => v.Contains("(" + culture + ")"));

            // FirstOrDefault over the dictionary yields a default KeyValuePair with a null Key
            // when no set matches all ten fields, and that null becomes "Custom".
            var selectedBackend = _backends.FirstOrDefault(b =>
                b.Value.ApiUrl == _systemConfiguration.CurrentValue.MelvimexApi &&
                b.Value.WebApp == _systemConfiguration.CurrentValue.MelvimexWebApp &&
                b.Value.SignApiUrl == _systemConfiguration.CurrentValue.SignApi &&
                b.Value.WebsocketUrl == _systemConfiguration.CurrentValue.MelvimexWebSocket &&
                b.Value.AnalyticsApiUrl == _systemConfiguration.CurrentValue.MelvimexAnalyticsApiUrl &&
                b.Value.AnalyticsPort == _systemConfiguration.CurrentValue.MelvimexAnalyticsPort &&
                b.Value.IsAnalyticsHttps == _systemConfiguration.CurrentValue.IsHttpsAnalytics &&
                b.Value.MelvimexIslandId == _systemConfiguration.CurrentValue.MelvimexIslandId &&
                b.Value.ApiFallbackHost == _systemConfiguration.CurrentValue.MelvimexApiFallbackHost &&
                b.Value.SignApiFallbackHost == _systemConfiguration.CurrentValue.SignApiFallbackHost
            ).Key ?? "Custom";

            // SetBackend is this entry's setter, so it runs during Save, not when the user picks a
            // value. It then sets the endpoint entries, which are saved later in the same pass.
            // LogoutAll runs after a changed backend is saved.
            AddSetting(selectedBackend, "COM", SetBackend, "Backend", "Enumeration", new List<string>(new[] { "Custom" }.Concat(_backends.Keys)), LogoutAll, "Backend");
            // The setter stores the bare culture name (group 1 of the display string), or null for
            // "Default". ChangeCulture then applies it to the running application.
            AddSetting(culture, "Default", (v) => _systemConfiguration.CurrentValue.CultureOverwrite = v == "Default" ? null : matcher.Match(v).Groups[1].Value, "Culture overwrite", "Enumeration", cultureList, ChangeCulture, "CultureOverwrite");

            // Defaults come from the configuration manager, flattened to a dictionary keyed by
            // property name, and give each entry its reset value.
            SystemConfiguration defaultsConfiguration = SystemConfigurationManager.Instance.GetDefaults();
            var settingsDefaultsDict = defaultsConfiguration.ToDictionary();
            typeof(ISystemConfigurationInSettings).GetProperties().Map(p =>
            {
                // this could throw an exception if the property is not found in the defaults configuration
                try
                {
                    var defaultValue = settingsDefaultsDict[p.Name];
                    var name = _melvimexResourceProvider.GetString("SystemConfiguration." + p.Name);
                    var value = p.GetValue(_systemConfiguration.CurrentValue);
                    // Untyped setter that writes the value back to the live configuration through
                    // the PropertyInfo.
                    Action<object> a = (v) => p.SetValue(_systemConfiguration.CurrentValue, v);

                    // WrapAction and AddSetting are closed over the property type, so each
                    // Setting<T> is typed to its property. SetValue's cast depends on this, e.g.
                    // the analytics port needs Setting<int>. GetMethod looks them up by name, so
                    // they must stay public and not overloaded.
                    var methodinfoOfTemp = GetType().GetMethod("WrapAction");
                    var m = methodinfoOfTemp.MakeGenericMethod(p.PropertyType);
                    var wrapAction = m.Invoke(this, new object[] { a });

                    var methodinfo = GetType().GetMethod("AddSetting");
                    var GenericMethod = methodinfo.MakeGenericMethod(p.PropertyType);
                    // Arguments follow AddSetting's parameter order. Invoke unboxes value and
                    // defaultValue to T and throws if either has another type. p.Name becomes
                    // SettingName, which links the entry to Save and SetConfigForEnv.
                    GenericMethod.Invoke(this, new object[] { value, defaultValue, wrapAction, name, null, null, null, p.Name });
                }
                catch (Exception e)
                {
                    // A failing property is logged and left out. The remaining properties are
                    // still added.
                    _melvimexLogReporter.LogException(e);
                }
            });

            InitializeComponent();
            InitBase();
        }

        /// <summary>
        /// Public so the constructor's reflection lookup by name can find it.
        /// </summary>
        public void AddSetting<T>(T value, T defaulValue, Action<T> setValue, string name, string settingType = null, List<T> options = null, Action<T> whensaved = null, string settingName = null)
        {
            _settings.Add(new Setting<T>(value, defaulValue, Dispatcher, setValue, name, settingType, options, whensaved, settingName));
        }

        /// <summary>
        /// Adapts an Action&lt;object&gt; to Action&lt;T&gt;, boxing value types when they are
        /// passed on.
        /// </summary>
        public Action<T> WrapAction<T>(Action<object> wrap)
        {
            return (a) =>
            {
                wrap(a);
            };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _melvimexUIController.ShowTutorialWizard(true, null, true, null);
        }

        /// <summary>
        /// Reset buttons carry the Setting's Id in Tag. Only the in-dialog value returns to its
        /// default; nothing is written until Save. An unknown Id does nothing.
        /// </summary>
        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                var setting = _settings.FirstOrDefault(s => s.Id == btn.Tag as string);
                if (setting == null)
                {
                    return;
                }

                setting.SetDefault();
            }
        }

        /// <summary>
        /// Case-insensitive substring match on the displayed Name. An empty search accepts every
        /// item; e.g. "port" keeps any name containing "Port".
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            e.Accepted = true;
            var setting = e.Item as ISetting;
            if (setting == null || string.IsNullOrWhiteSpace(searchText.Text))
            {
                return;
            }

            if (setting.Name.IndexOf(searchText.Text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return;
            }

            e.Accepted = false;
        }

        /// <summary>
        /// Receives the display string after Save. CreateSpecificCulture turns a neutral name such
        /// as "de" into a specific culture.
        /// </summary>
        private void ChangeCulture(string culture)
        {
            if (string.IsNullOrWhiteSpace(culture))
            {
                return;
            }
            var matcher = new Regex(@"^.*? - \((.*?)\)$");
            CultureInfo info = null;

            if (culture != "Default")
            {
                info = CultureInfo.CreateSpecificCulture(matcher.Match(culture).Groups[1].Value);
            }
            else
            {
                info = _melvimexPluginCaller.GetDefaultCulture();
            }

            try
            {
                // The sign web view cache is deleted on every culture change. A failure is only
                // logged, and the culture still changes.
                var signcachePath = MelvimexCore.Get<IPathProvider>().SignWebViewCachePath;
                if (Directory.Exists(signcachePath))
                {
                    Directory.Delete(signcachePath, true);
                }
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e);
            }

            ApplicationStateInstance.Instance.Value.Culture = info;

            // Queued on the dispatcher, so the refreshes run after the current Save handler
            // finishes.
            this.Dispatcher.BeginInvoke(new Action(() => { LocalizationManager.UpdateValues(); }));
            this.Dispatcher.BeginInvoke(new Action(() => { _melvimexPluginCaller.RefreshRibbons(); }));
        }

        /// <summary>
        /// The sign-out is only queued. It runs after the new backend has been handed to the
        /// configuration manager.
        /// </summary>
        private void LogoutAll(string setting)
        {
            _onCloseActions.Add(async () =>
            {
                await MelvimexCore.Get<AccountRepository>().GetAll().MapAsync(account =>
                {
                    MelvimexCore.Get<ISessionManager>().SignOut(account);
                    return Task.CompletedTask;
                });
            });
        }

        /// <summary>
        /// Non-generic view of Setting&lt;T&gt;, so one list can hold settings of different types.
        /// </summary>
        public interface ISetting
        {
            string Id { get; }
            string Name { get; }
            string SettingName { get; }
            string SettingType { get; }

            bool Changed { get; }

            object GetValue();

            void SetValue(object value);

            void SaveIfChanged();

            void SetDefault();
        }

        private async void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                IsEnabled = false;

                // Each changed setting's setter runs here, writing into the live configuration.
                // The Backend entry's setter may change later endpoint entries before they are
                // visited.
                _settings.Map(s => s.SaveIfChanged());
                // Changed compares against the value at construction and is not reset by
                // SaveIfChanged, so it still marks the entries just saved.
                if (_settings.Any(s => s.Changed))
                {
                    SystemConfigurationManager.Instance.Change((config) =>
                    {
                        foreach (var changedConfigSetting in _settings.Where(s => s.Changed))
                        {
                            // Entries whose SettingName has no writable public property on the
                            // configuration are skipped.
                            PropertyInfo propertyInfo = config.GetType().GetProperty(changedConfigSetting.SettingName, BindingFlags.Public | BindingFlags.Instance);
                            if (null != propertyInfo && propertyInfo.CanWrite)
                            {
                                // The value is read from the live configuration because the
                                // setters above have already written it there.
                                var val = propertyInfo.GetValue(_systemConfiguration.CurrentValue);
                                propertyInfo.SetValue(config, val, null);
                            }
                        }
                    });
                }

                //Run all close actions
                await _onCloseActions.MapAsync(x => x.Invoke());

                IsEnabled = true;
                Close();
            }
            catch (Exception ex)
            {
                _melvimexLogReporter.LogException(ex);
            }
        }

        /// <summary>
        /// Values not in the table, such as "Custom", change nothing, and the endpoint entries keep
        /// their current values.
        /// </summary>
        private void SetBackend(string value)
        {
            if (_backends.ContainsKey(value))
            {
                if (value == "QA")
                {
                    SetConfigForQA(value);
                }
                else
                {
                    SetConfigForEnv(value);
                }

                if (value == "COM" && _systemConfiguration.CurrentValue.EnableAnalyticsLogging)
                {
                    MessageBox.Show("You are switching to the COM environment, please be aware that analytics logging is still enabled");
                }
            }
        }

        /// <summary>
        /// Each endpoint entry is found by SettingName. The ?. skips entries that are missing, for
        /// example when a property failed to load in the constructor.
        /// </summary>
        private void SetConfigForEnv(string value)
        {
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexApi")?.SetValue(_backends[value].ApiUrl);
            _settings.FirstOrDefault(s => s.SettingName == "SignApi")?.SetValue(_backends[value].SignApiUrl);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexWebApp")?.SetValue(_backends[value].WebApp);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexWebSocket")?.SetValue(_backends[value].WebsocketUrl);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexAnalyticsApiUrl")?.SetValue(_backends[value].AnalyticsApiUrl);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexAnalyticsPort")?.SetValue(_backends[value].AnalyticsPort);
            _settings.FirstOrDefault(s => s.SettingName == "IsHttpsAnalytics")?.SetValue(_backends[value].IsAnalyticsHttps);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexIslandId")?.SetValue(_backends[value].MelvimexIslandId);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexApiFallbackHost")?.SetValue(_backends[value].ApiFallbackHost);
            _settings.FirstOrDefault(s => s.SettingName == "SignApiFallbackHost")?.SetValue(_backends[value].SignApiFallbackHost);
        }

        /// <summary>
        /// Runs when a changed QA backend is saved and prompts for a branch name. For branch
        /// "feature-x" the API URL uses "feature-x" as its first host label, port 8080 and path
        /// "/api/". The analytics URL uses port 8085.
        /// </summary>
        private void SetConfigForQA(string value)
        {
            var subdomain = _melvimexUIController.ShowInputMessageBox("Enter branch name here", "Enter branch", "Please enter branch name", "Confirm");

            _settings.FirstOrDefault(s => s.SettingName == "MelvimexApi")?.SetValue($"https://{subdomain}.qa.test-host.example:8080/api/");
            _settings.FirstOrDefault(s => s.SettingName == "SignApi")?.SetValue(_backends[value].SignApiUrl);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexWebApp")?.SetValue($"https://{subdomain}.qa.test-host.example:8080/");
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexWebSocket")?.SetValue($"wss://{subdomain}.qa.test-host.example:8080/api/ws");
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexAnalyticsApiUrl")?.SetValue($"https://{subdomain}.qa.test-host.example:8085");
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexAnalyticsPort")?.SetValue(_backends[value].AnalyticsPort);
            _settings.FirstOrDefault(s => s.SettingName == "IsHttpsAnalytics")?.SetValue(_backends[value].IsAnalyticsHttps);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexIslandId")?.SetValue(_backends[value].MelvimexIslandId);
            _settings.FirstOrDefault(s => s.SettingName == "MelvimexApiFallbackHost")?.SetValue(_backends[value].ApiFallbackHost);
            _settings.FirstOrDefault(s => s.SettingName == "SignApiFallbackHost")?.SetValue(_backends[value].SignApiFallbackHost);
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Re-runs CollectionViewSource_Filter over the bound items on every keystroke.
            CollectionViewSource.GetDefaultView(SettingsItems.ItemsSource).Refresh();
        }

        private void Tutorials_Button_Click(object sender, RoutedEventArgs e)
        {
            // Takes effect immediately, not on Save. It clears the shown-tutorials record for the
            // primary and connected accounts and persists it.
            MelvimexCore.Get<AccountRepository>().GetPrimaryAndConnected().Cast<IMelvimexAccount>().Map(a =>
            {
                a.Settings.TutorialsShown.Value = new SerializableStringDictionary();
                a.Settings.TutorialsShown.Default = false;
                a.Settings.SaveSetting(a.Settings.TutorialsShown);
            });
        }

        /// <summary>
        /// Holds one editable value together with its value at construction and its default. The
        /// setter is called only from SaveIfChanged.
        /// </summary>
        public class Setting<T> : ISetting
        {
            private readonly T _defaultValue;
            private readonly T _oldValue;
            private readonly List<T> _options;
            private readonly string _settingType;
            private readonly Action<T> _setValue;
            private readonly Action<T> _whensaved;

            public bool Changed
            {
                // Null-safe comparison with the construction value. If the current value is null,
                // the setting counts as changed only when the old value was not. Otherwise
                // T.Equals decides, so strings compare by content.
                get { return Value.Value == null ? _oldValue != null : Value.Value.Equals(_oldValue) ? false : true; }
            }

            public string Id { get; }

            /// <summary>
            /// Kept in step with Value by Value_PropertyChanged.
            /// </summary>
            public NotifyWrapper<bool> IsDefault { get; }

            public string Name { get; }

            /// <summary>
            /// Explicit options take priority, then all members of an enum T, otherwise an empty
            /// list.
            /// </summary>
            public IEnumerable<T> PossibleValues
            {
                get
                {
                    if (_options != null) return _options;
                    if (typeof(T).IsEnum) return Enum.GetValues(typeof(T)).Cast<T>();
                    return new List<T>();
                }
            }

            public string SettingName { get; }

            /// <summary>
            /// An explicit type wins. Backend and Culture pass "Enumeration" even though T is
            /// string; other entries derive their type from T.
            /// </summary>
            public string SettingType
            {
                get
                {
                    if (!string.IsNullOrWhiteSpace(_settingType)) return _settingType;
                    if (typeof(T) == typeof(bool)) return "Boolean";
                    if (typeof(T).IsEnum) return "Enumeration";
                    if (typeof(T) == typeof(string)) return "String";
                    if (typeof(T) == typeof(int)) return "Integer";
                    return "Other";
                }
            }

            public object GetValue()
            {
                return Value.Value;
            }

            public void SetValue(object value)
            {
                // The cast throws when the object is not a T. SetConfigForEnv passes ints and
                // bools to MelvimexAnalyticsPort and IsHttpsAnalytics, so those settings must be
                // typed int and bool.
                Value.Value = (T)value;
            }

            public NotifyWrapper<T> Value { get; }

            /// <summary>
            /// Same null-safe comparison as Changed, but against the default value.
            /// </summary>
            private bool IsDefaultImpl
            {
                get { return Value.Value == null ? _defaultValue == null : Value.Value.Equals(_defaultValue); }
            }

            /// <summary>
            /// Value is set in the initializer before the handler is attached, so construction
            /// raises no event before IsDefault exists.
            /// </summary>
            public Setting(T value, T defaulValue, Dispatcher dispatcher, Action<T> setValue, string name, string settingType = null, List<T> options = null, Action<T> whensaved = null, string settingName = null)
            {
                _defaultValue = defaulValue;

                Value = new NotifyWrapper<T>(dispatcher)
                {
                    Value = value
                };
                Value.PropertyChanged += Value_PropertyChanged;
                IsDefault = new NotifyWrapper<bool>(dispatcher)
                {
                    Value = IsDefaultImpl
                };
                _oldValue = value;
                Name = name;
                _setValue = setValue;
                _settingType = settingType;
                _options = options;
                _whensaved = whensaved;
                SettingName = settingName;
                // A fresh Guid per instance, matched by the reset buttons through their Tag.
                Id = Guid.NewGuid().ToString();
            }

            /// <summary>
            /// The setter runs first, then whensaved with the same value. Because _oldValue never
            /// changes, a second call repeats both.
            /// </summary>
            public void SaveIfChanged()
            {
                if (Changed)
                {
                    _setValue(Value.Value);
                    if (_whensaved != null)
                    {
                        _whensaved(Value.Value);
                    }
                }
            }

            /// <summary>
            /// Only the in-dialog value changes. Changed then decides whether Save writes it.
            /// </summary>
            public void SetDefault()
            {
                Value.Value = _defaultValue;
            }

            /// <summary>
            /// Recomputes IsDefault after each change to Value.
            /// </summary>
            private void Value_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                IsDefault.Value = IsDefaultImpl;
            }
        }
    }
}
