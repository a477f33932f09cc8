/*
 * Builds an editable list of system settings, lets the user search, reset, validate and save them,
 * and applies side effects such as culture switches and sign-outs. The constructor fills Settings
 * with Setting<T> objects: two by hand (backend preset and culture) and the rest by reflection
 * over ISystemConfigurationInSettings. Saving runs in a fixed order. ValidateAllSettings checks
 * the values on a scratch SystemConfiguration. Each changed setting then writes itself into the
 * live options object and runs its after-save callback. Changed properties are copied into
 * SystemConfigurationManager, queued close actions are awaited, and the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Configuration;
using Melvimex.Extensions;
using Melvimex.Internal.WPF.Custom;
using static Melvimex.Common.MelvimexCore;

namespace Melvimex.Internal.WPF.Dialogs
{
    public partial class GeneralSettingsDialog : MelvimexDialogBase
    {
        /// <summary>
        /// Live options object; setting setters write straight into its CurrentValue, and the save
        /// step later copies from it into the manager.
        /// </summary>
        private readonly Microsoft.Extensions.Options.IOptionsMonitor<SystemConfiguration> _systemConfiguration;

        /// <summary>
        /// Every row shown in the dialog; the reset, filter, backend and validation code all find
        /// settings here by Id or SettingName.
        /// </summary>
        public ObservableCollection<ISetting> Settings { get; } = new ObservableCollection<ISetting>();

        protected readonly IMelvimexResourceProvider _melvimexResourceProvider;

        /// <summary>
        /// Presets keyed by the names offered in the Backend list. Each entry carries the ten
        /// values that SetConfigForEnv copies and the constructor compares. The QA entry leaves
        /// URLs empty because SetConfigForQA builds them from a branch name.
        /// </summary>
        private readonly Dictionary<string, Models.MelvimexURLs> _backends = new Dictionary<string, Models.MelvimexURLs>
        {
            { "COM", new Models.MelvimexURLs("https://app.backend-com.example/api/", "https://sign.backend-com.example/", "https://app.backend-com.example/", "wss://app.backend-com.example/api/ws/", "https://collector.backend-com.example", 443,true, "backend-com.example", "app-ipv4.backend-com.example", "sign-ipv4.backend-com.example") },
            { "ORG", new Models.MelvimexURLs("https://app.backend-org.example/api/", "https://sign.backend-org.example/", "https://app.backend-org.example/", "wss://app.backend-org.example/api/ws/", "https://collector.backend-org.example", 443, true, "backend-org.example", "app-ipv4.backend-org.example", "sign-ipv4.backend-org.example") },
            { "LOCAL", new Models.MelvimexURLs("http://localhost:18080/api/", "https://sign.backend-org.example/", "http://localhost:3000/", "ws://localhost:18080/api/ws/", "http://localhost", 9090, false, "backend-org.example", "app-ipv4.backend-org.example", "sign-ipv4.backend-org.example") },
            { "QA", new Models.MelvimexURLs(string.Empty, "https://sign.backend-org.example/", string.Empty, string.Empty,string.Empty, 8085,true, "backend-org.example", string.Empty, string.Empty) },
        };

        public GeneralSettingsDialog()
        {
            // Both services are resolved before any setting is built, because the reflection loop
            // reads the current configuration and localized names.
            _systemConfiguration = Get<Microsoft.Extensions.Options.IOptionsMonitor<SystemConfiguration>>();
            this._melvimexResourceProvider = Get<IMelvimexResourceProvider>();

            var cultures = new List<string>();

            // Cultures with an empty Name, such as the invariant culture, or an empty EnglishName
            // are skipped. Each remaining one becomes a label "EnglishName - (Name)", for example
            // "German (Germany) - (de-DE)".
            foreach (var culture in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures))
            {
                if (string.IsNullOrWhiteSpace(culture.Name))
                    continue;
                if (string.IsNullOrWhiteSpace(culture.EnglishName))
                    continue;
                cultures.Add(string.Format("{1} - ({0})", culture.Name, culture.EnglishName));
            }
            cultures.Sort();
            // "Default" is inserted after sorting so it stays first and means no override.
            cultures.Insert(0, "Default");
            // The lazy prefix stops at the first " - (" so the group captures the culture name:
            // "German (Germany) - (de-DE)" yields "de-DE".
            var matcher = new Regex("^.*? - \\((.*?)\\)$");
            var culture_value = _systemConfiguration.CurrentValue.CultureOverwrite;
            // A stored override such as "de-DE" is turned back into its full label by looking for
            // "(de-DE)" in the list; no stored override shows "Default".
            culture_value = !string.IsNullOrWhiteSpace(culture_value) ? culture_value = cultures.Find(v => { return v.Contains("(" + culture_value + ")"); }) : "Default";
            // A preset is shown as selected only when all ten of its values equal the current
            // configuration. A QA setup stores branch URLs rather than the empty strings in the
            // table, so it does not match QA.
            var backend_value = _backends.FirstOrDefault(b => b.Value.ApiUrl == _systemConfiguration.CurrentValue.MelvimexApi
                    && b.Value.WebApp == _systemConfiguration.CurrentValue.MelvimexWebApp
                    && b.Value.SignApiUrl == _systemConfiguration.CurrentValue.SignApi
                    && b.Value.WebsocketUrl == _systemConfiguration.CurrentValue.MelvimexWebSocket
                    && b.Value.AnalyticsApiUrl == _systemConfiguration.CurrentValue.MelvimexAnalyticsApiUrl
                    && b.Value.AnalyticsPort == _systemConfiguration.CurrentValue.MelvimexAnalyticsPort
                    && b.Value.IsAnalyticsHttps == _systemConfiguration.CurrentValue.IsHttpsAnalytics
                    && b.Value.MelvimexIslandId == _systemConfiguration.CurrentValue.MelvimexIslandId
                    && b.Value.ApiFallbackHost == _systemConfiguration.CurrentValue.MelvimexApiFallbackHost
                    && b.Value.SignApiFallbackHost == _systemConfiguration.CurrentValue.SignApiFallbackHost).Key;
            // No full match means the values were edited by hand, so "Custom" is shown. SetBackend
            // ignores "Custom" because it is not a table key.
            backend_value ??= "Custom";
            // Backend is added first, so its setter runs before the URL settings it rewrites when
            // Save walks the collection. Its after-save callback queues a sign-out of all
            // accounts.
            AddSetting(backend_value, "COM", SetBackend, "Backend", "Enumeration", new List<string> { "Custom" }.Concat(_backends.Keys).ToList(), LogoutAll, "Backend");
            // The setter stores only the captured culture name, or null for "Default".
            // ChangeCulture then applies the label at once.
            AddSetting(culture_value, "Default", v => _systemConfiguration.CurrentValue.CultureOverwrite = v == "Default" ? null : matcher.Match(v).Groups[1].Value, "Culture overwrite", "Enumeration", cultures, ChangeCulture, "CultureOverwrite");

            // Defaults are looked up by property name. A property with no default raises
            // KeyNotFoundException below and is left out of the list.
            var systemConfigurationDefaults = SystemConfigurationManager.Instance.GetDefaults().ToDictionary();
            // Each property of the interface becomes a Setting of the property's own type.
            // AddSetting<T> needs an Action<T>, so the untyped setter is turned into one through
            // WrapAction<T> made generic at run time.
            typeof(ISystemConfigurationInSettings).GetProperties().Map(p =>
            {
                try
                {
                    var defaultValue = systemConfigurationDefaults[p.Name];
                    var name = _melvimexResourceProvider.GetString($"SystemConfiguration.{p.Name}");
                    var value = p.GetValue(_systemConfiguration.CurrentValue);
                    var setter = (object v) => p.SetValue(_systemConfiguration.CurrentValue, v);
                    // GetMethod by name finds only public, non-overloaded methods. WrapAction and
                    // AddSetting must stay public and single, or this lookup returns null or
                    // throws and every reflected setting is dropped.
                    var wraperMethod = GetType().GetMethod(nameof(WrapAction));
                    var genericWrapperMethod = wraperMethod.MakeGenericMethod(p.PropertyType);
                    object wrapedWrapper = genericWrapperMethod.Invoke(this, new object[] { setter });
                    var genericAddSettingMethod = GetType().GetMethod(nameof(AddSetting));
                    var concreteAddSettingMethod = genericAddSettingMethod.MakeGenericMethod(p.PropertyType);
                    // settingType, options and whensaved are null, so the row's type is derived
                    // from T and saving has no extra side effect. The property name becomes
                    // SettingName, which validation and save use to find the configuration
                    // property.
                    concreteAddSettingMethod.Invoke(this, new object[] { value, defaultValue, wrapedWrapper, name, null, null, null, p.Name });
                }
                catch (Exception ex)
                {
                    // A failure for one property is logged and skips only that row; the loop goes
                    // on with the others.
                    _melvimexLogReporter.LogException(ex);
                }
            });
            // Settings is filled before the XAML is loaded, so the bound list already holds every
            // row.
            InitializeComponent();
            InitBase();
        }

        /// <summary>
        /// Adds one row. The Dispatcher is passed so the row's notify wrappers can raise changes
        /// for the UI.
        /// </summary>
        public void AddSetting<T>(T value, T defaulValue, Action<T> setValue, string name, string settingType = null, List<T> options = null, Action<T> whensaved = null, string settingName = null)
        {
            Settings.Add(new Setting<T>(value, defaulValue, Dispatcher, setValue, name, settingType, options, whensaved, settingName));
        }

        /// <summary>
        /// Adapts an untyped setter to the typed action AddSetting&lt;T&gt; needs. The value is
        /// boxed and passed on unchanged.
        /// </summary>
        public Action<T> WrapAction<T>(Action<object> wrap)
        {
            return (T a) => wrap(a);
        }

        #region User Events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens the tutorial wizard with its flag set to true.
            _melvimexUIController.ShowTutorialWizard(true);
        }

        /// <summary>
        /// Each reset button carries its row's Id in Tag. The matching setting goes back to its
        /// default in the UI only, and nothing is written until Save.
        /// </summary>
        private void Close_Button_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                // Ids are fresh GUIDs per setting, so at most one row matches. A missing or
                // non-string Tag matches none and does nothing.
                var toReset = Settings.FirstOrDefault(s => s.Id == btn.Tag as string);
                if (toReset == null)
                    return;
                toReset.SetDefault();
            }
        }

        private void CollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            // An empty search box, or an item that is not a setting, keeps the item visible.
            e.Accepted = true;
            if (!(e.Item is ISetting setting) || string.IsNullOrWhiteSpace(searchText.Text))
                return;
            // Case-insensitive substring match on the display name: "port" keeps "Analytics Port".
            if (setting.Name.IndexOf(searchText.Text, System.StringComparison.OrdinalIgnoreCase) >= 0)
                return;
            else
                e.Accepted = false;
        }

        /// <summary>
        /// Runs as the culture row's after-save callback with the chosen label. A blank label is
        /// ignored.
        /// </summary>
        private void ChangeCulture(string culture)
        {
            if (string.IsNullOrWhiteSpace(culture))
                return;
            System.Globalization.CultureInfo newCulture = null;
            if (culture != "Default")
            {
                var matcher = new Regex("^.*? - \\((.*?)\\)$");
                // CreateSpecificCulture turns a neutral name such as "de" into a specific culture,
                // so every list entry can be applied.
                newCulture = System.Globalization.CultureInfo.CreateSpecificCulture(matcher.Match(culture).Groups[1].Value);
            }
            else
            {
                newCulture = _melvimexPluginCaller.GetDefaultCulture();
            }
            // The sign web view cache folder is deleted on each culture change. Failures are only
            // logged, so the culture still changes.
            try
            {
                var pathProvider = Get<IPathProvider>();
                string cacheDirectory = pathProvider.SignWebViewCachePath;

                if (System.IO.Directory.Exists(cacheDirectory))
                {
                    System.IO.Directory.Delete(cacheDirectory, true);
                }
            }
            catch (Exception ex)
            {
                Get<ILogger>().LogException(ex);
            }
            // The new culture is set first; the localization refresh and ribbon refresh are queued
            // on the dispatcher and run after this handler returns.
            ApplicationStateInstance.Instance.Value.Culture = newCulture;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Localization.Manager.LocalizationManager.UpdateValues();
            }));
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _melvimexPluginCaller.RefreshRibbons();
            }));
        }

        /// <summary>
        /// After-save callback of the Backend row. The argument is ignored. Sign-out is only queued
        /// here and happens after the configuration is saved, when Save awaits the close actions.
        /// </summary>
        private void LogoutAll(string setting)
        {
            _onCloseActions.Add(async () =>
            {
                // Every account in the repository is signed out. SignOut is treated as
                // synchronous, so each step returns a completed task.
                await Get<Accounts.AccountRepository>().GetAll()
                .MapAsync(account =>
                {
                    Get<Accounts.ISessionManager>().SignOut(account);
                    return Task.CompletedTask;
                });
            });
        }

        private bool ValidateAllSettings()
        {
            // Only changed rows get the extra URL checks below. The data-annotation check covers
            // every row.
            var changedSettings = Settings.Where(s => s.Changed).ToList();
            var validationErrors = new List<string>();
            // Values are copied onto a fresh SystemConfiguration so validation never touches the
            // live options object.
            var tempConfig = new SystemConfiguration();

            foreach (var setting in Settings)
            {
                // Rows whose SettingName is not a public writable property, or is null, are
                // skipped here.
                var configProperty = typeof(SystemConfiguration).GetProperty(setting.SettingName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (configProperty != null && configProperty.CanWrite)
                {
                    var value = setting.GetValue();
                    try
                    {
                        // A value of the wrong type for the property throws here; the error is
                        // collected as a message rather than stopping validation.
                        configProperty.SetValue(tempConfig, value);
                    }
                    catch (Exception ex)
                    {
                        validationErrors.Add($"• {setting.Name}: Invalid value format - {ex.Message}");
                    }
                }
            }

            var validationContext = new System.ComponentModel.DataAnnotations.ValidationContext(tempConfig);
            var validationResults = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // validateAllProperties is true, so every attribute is checked and not just Required.
            // Errors are reported by display name when a row matches, else by the raw member name.
            if (!System.ComponentModel.DataAnnotations.Validator.TryValidateObject(tempConfig, validationContext, validationResults, true))
            {
                foreach (var validationResult in validationResults)
                {
                    var propertyName = validationResult.MemberNames.FirstOrDefault();
                    var userFriendlyName = Settings.FirstOrDefault(s => s.SettingName == propertyName)?.Name ?? propertyName ?? "Unknown";
                    validationErrors.Add($"• {userFriendlyName}: {validationResult.ErrorMessage}");
                }
            }

            // These four properties get a separate URL check below.
            var urlPropertiesWithoutAttributes = new[]
            {
                nameof(SystemConfiguration.MelvimexAnalyticsApiUrl),
                nameof(SystemConfiguration.MelvimexWebSocket),
                nameof(SystemConfiguration.MelvimexApiFallbackHost),
                nameof(SystemConfiguration.SignApiFallbackHost)
            };

            foreach (var setting in changedSettings.Where(s => urlPropertiesWithoutAttributes.Contains(s.SettingName)))
            {
                var value = setting.GetValue()?.ToString();
                var isHostSetting = setting.SettingName == nameof(SystemConfiguration.MelvimexApiFallbackHost)
                    || setting.SettingName == nameof(SystemConfiguration.SignApiFallbackHost);
                // Empty values pass. The two fallback-host settings also accept a bare host name:
                // "app-ipv4.backend-org.example" fails IsValidUrl but CheckHostName returns Dns,
                // so it is allowed.
                if (!string.IsNullOrEmpty(value) && !IsValidUrl(value)
                    && !(isHostSetting && System.Uri.CheckHostName(value) != System.UriHostNameType.Unknown))
                {
                    validationErrors.Add($"• {setting.Name}: '{value}' is not a valid URL");
                }
            }

            // All problems are listed in one message box, and the caller stops before anything is
            // written.
            if (validationErrors.Any())
            {
                var message = "The following settings are invalid and cannot be saved:\n\n" +
                              string.Join("\n", validationErrors) +
                              "\n\nPlease correct these settings before saving.";

                System.Windows.Forms.MessageBox.Show(
                    message,
                    "Invalid Configuration",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order matters. First validate. Then let each changed row write into the live options and
        /// run its callback. Then persist, and only then run queued close actions such as sign-out.
        /// Errors are logged and the dialog stays open.
        /// </summary>
        private async void Save_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ValidateAllSettings())
                {
                    return;
                }

                IsEnabled = false;
                Settings.Map(s => s.SaveIfChanged());
                // Changed compares with the value captured when the row was built, and that value
                // never updates. Rows saved just above still count as changed here.
                if (Settings.Any(s => s.Changed))
                {
                    // For each changed row the value is read back from the live options, where its
                    // setter put it, and copied onto the configuration the manager passes in. Rows
                    // with no matching property, such as Backend, are skipped.
                    Configuration.SystemConfigurationManager.Instance.Change(config =>
                    {
                        foreach (var setting in Settings.Where(s => s.Changed))
                        {
                            var configProperty = (config.GetType()).GetProperty(setting.SettingName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                            if (configProperty != null && configProperty.CanWrite)
                            {
                                var value = configProperty.GetValue(_systemConfiguration.CurrentValue);
                                configProperty.SetValue(config, value);
                            }
                        }
                    });
                }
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
        /// One editable value with its default, its starting value and save callbacks. The UI binds
        /// to Value and IsDefault.
        /// </summary>
        public class Setting<T> : ISetting
        {
            private readonly T _defaultValue;
            private readonly T _oldValue;
            private readonly List<T> _options;
            private readonly string _settingType;
            private readonly Action<T> _setValue;
            private readonly Action<T> _whensaved;

            /// <summary>
            /// True when the current value differs from the starting value. Nulls are compared by
            /// hand and others by Equals, so null-to-null counts as unchanged.
            /// </summary>
            public bool Changed => !(Value.Value is null && _oldValue is null || Value.Value is not null && Value.Value.Equals(_oldValue));

            public string Id { get; }
            public WPF.Wrappers.NotifyWrapper<bool> IsDefault { get; }
            public string Name { get; }
            /// <summary>
            /// Explicit options win; otherwise an enum type lists all its members, and any other
            /// type offers none.
            /// </summary>
            public IEnumerable<T> PossibleValues => _options != null ? _options : (typeof(T).IsEnum ? Enum.GetValues(typeof(T)).Cast<T>() : new List<T>());
            public string SettingName { get; }
            /// <summary>
            /// An explicit type wins; otherwise bool, enum, string and int map to Boolean,
            /// Enumeration, String and Integer, and any other type is "Other".
            /// </summary>
            public string SettingType => string.IsNullOrWhiteSpace(_settingType) ? typeof(T) == typeof(bool) ? "Boolean" : (typeof(T).IsEnum ? "Enumeration" : (typeof(T) == typeof(string) ? "String" : (typeof(T) == typeof(int) ? "Integer" : "Other"))) : _settingType;
            public object GetValue() => Value.Value;

            public void SetValue(object value)
            {
                // The object is cast to T, so callers must pass the exact type: the port needs a
                // boxed int and the HTTPS flag a bool.
                Value.Value = (T)value;
            }

            public WPF.Wrappers.NotifyWrapper<T> Value { get; }

            /// <summary>
            /// Same null-safe comparison as Changed, but against the default value.
            /// </summary>
            private bool IsDefaultImpl => Value.Value is null && _defaultValue is null || Value.Value is not null && Value.Value.Equals(_defaultValue);

            public Setting(T value, T defaulValue, Dispatcher dispatcher, Action<T> setValue, string name, string settingType = null, List<T> options = null, Action<T> whensaved = null, string settingName = null)
            {
                // The default is stored first because IsDefaultImpl reads it when IsDefault is
                // built below.
                _defaultValue = defaulValue;
                // The first value is set before the handler is attached, so IsDefault, which is
                // still null, is not touched during construction.
                Value = new WPF.Wrappers.NotifyWrapper<T>(dispatcher) { Value = value };
                Value.PropertyChanged += Value_PropertyChanged;
                IsDefault = new WPF.Wrappers.NotifyWrapper<bool>(dispatcher) { Value = IsDefaultImpl };
                _oldValue = value;
                Name = name;
                _setValue = setValue;
                _settingType = settingType;
                _options = options;
                _whensaved = whensaved;
                SettingName = settingName;
                Id = Guid.NewGuid().ToString();
            }

            public void SaveIfChanged()
            {
                // The setter runs before the after-save callback. For the culture row the override
                // is therefore stored before ChangeCulture applies it.
                if (Changed)
                {
                    _setValue(Value.Value);
                    _whensaved?.Invoke(Value.Value);
                }
            }

            public void SetDefault()
            {
                Value.Value = _defaultValue;
            }

            private void Value_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Keeps the default marker in step with every change to Value, including resets
                // and backend presets.
                IsDefault.Value = IsDefaultImpl;
            }
        }

        /// <summary>
        /// Untyped view of Setting&lt;T&gt; so rows of mixed types can share one collection.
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

        #endregion User Events

        /// <summary>
        /// Work deferred until after the configuration is saved; Save awaits every entry before
        /// closing.
        /// </summary>
        private readonly List<Func<Task>> _onCloseActions = new List<Func<Task>>();

        /// <summary>
        /// Setter of the Backend row. "Custom" and other unknown keys do nothing. QA asks for a
        /// branch, and other keys copy their preset into the matching rows.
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
                // The warning reads the live options, so it reflects analytics logging as saved so
                // far.
                if (value == "COM" && _systemConfiguration.CurrentValue.EnableAnalyticsLogging)
                {
                    System.Windows.Forms.MessageBox.Show("You are switching to the COM environment, please be aware that analytics logging is still enabled");
                }
            }
        }

        /// <summary>
        /// Writes the preset into the other rows' Values. Missing rows are skipped by the null
        /// check. The rows' own SaveIfChanged later writes the values to the configuration.
        /// </summary>
        private void SetConfigForEnv(string value)
        {
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexApi))?.SetValue(_backends[value].ApiUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.SignApi))?.SetValue(_backends[value].SignApiUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexWebApp))?.SetValue(_backends[value].WebApp);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexWebSocket))?.SetValue(_backends[value].WebsocketUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexAnalyticsApiUrl))?.SetValue(_backends[value].AnalyticsApiUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexAnalyticsPort))?.SetValue(_backends[value].AnalyticsPort);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.IsHttpsAnalytics))?.SetValue(_backends[value].IsAnalyticsHttps);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexIslandId))?.SetValue(_backends[value].MelvimexIslandId);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexApiFallbackHost))?.SetValue(_backends[value].ApiFallbackHost);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.SignApiFallbackHost))?.SetValue(_backends[value].SignApiFallbackHost);
        }

        private bool IsValidUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;

            try
            {
                var uri = new System.Uri(url);
                if (!uri.IsAbsoluteUri)
                    return false;

                string[] allowedSchemes =
                {
                    System.Uri.UriSchemeHttp,
                    System.Uri.UriSchemeHttps,
                    "ws",
                    "wss"
                };
                if (!allowedSchemes.Contains(uri.Scheme.ToLowerInvariant()))
                    return false;

                if (string.IsNullOrWhiteSpace(uri.Host))
                    return false;

                return true;
            }
            catch (UriFormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Prompts for a branch name and builds the QA addresses from it. A blank name or invalid
        /// result leaves every row unchanged.
        /// </summary>
        private void SetConfigForQA(string value)
        {
            var param = _melvimexUIController.ShowInputMessageBox("Enter branch name here", "Enter branch", "Please enter branch name", "Confirm");

            if (string.IsNullOrWhiteSpace(param))
            {
                System.Windows.Forms.MessageBox.Show(
                    "Branch name cannot be empty.",
                    "Invalid Input",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return;
            }

            var apiUrl = $"https://{param}.qa.backend-org.example:8080/api/";
            var webAppUrl = $"https://{param}.qa.backend-org.example:8080/";
            var websocketUrl = $"wss://{param}.qa.backend-org.example:8080/api/ws";
            var analyticsApiUrl = $"https://{param}.qa.backend-org.example:8085";

            if (!IsValidUrl(apiUrl) || !IsValidUrl(webAppUrl) || !IsValidUrl(websocketUrl) || !IsValidUrl(analyticsApiUrl))
            {
                System.Windows.Forms.MessageBox.Show(
                    $"Generated URLs are invalid. Please check the branch name '{param}'.",
                    "Invalid Configuration",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexApi))?.SetValue(apiUrl);
            // The sign API, port, HTTPS flag, island id and the empty fallback hosts come from the
            // QA preset rather than from the branch.
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.SignApi))?.SetValue(_backends[value].SignApiUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexWebApp))?.SetValue(webAppUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexWebSocket))?.SetValue(websocketUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexAnalyticsApiUrl))?.SetValue(analyticsApiUrl);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexAnalyticsPort))?.SetValue(_backends[value].AnalyticsPort);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.IsHttpsAnalytics))?.SetValue(_backends[value].IsAnalyticsHttps);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexIslandId))?.SetValue(_backends[value].MelvimexIslandId);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.MelvimexApiFallbackHost))?.SetValue(_backends[value].ApiFallbackHost);
            Settings.FirstOrDefault(s => s.SettingName == nameof(SystemConfiguration.SignApiFallbackHost))?.SetValue(_backends[value].SignApiFallbackHost);
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Re-runs CollectionViewSource_Filter after each keystroke.
            System.Windows.Data.CollectionViewSource.GetDefaultView(SettingsItems.ItemsSource).Refresh();
        }

        private void Tutorials_Button_Click(object sender, RoutedEventArgs e)
        {
            // Clears the shown-tutorials record of the primary and connected accounts so the
            // tutorials appear again, and saves each account's setting.
            Get<Accounts.AccountRepository>().GetPrimaryAndConnected()
                .Cast<Models.Interfaces.IMelvimexAccount>()
                .Map(a =>
                {
                    a.Settings.TutorialsShown.Value = new Melvimex.Collections.SerializableStringDictionary();
                    a.Settings.TutorialsShown.Default = false;
                    a.Settings.SaveSetting(a.Settings.TutorialsShown);
                });
        }
    }
}
