/*
 * Gathers connectivity, add-in load, type library, process and configuration diagnostics for a WPF
 * troubleshooting view, and formats them as a sectioned text log. HandleChecks runs
 * HandleInternetChecks and then HandleDiagnosticChecks on a background task, with Checking true
 * while they run. Those checks store their findings in bindable properties, which raise change
 * notifications through NotifyImpl, and in the RegistryValues dictionary. GetTroubleShooterLogs
 * later reads that stored state, so its Internet, System, Registry entries and TypeLib sections
 * reflect only checks that have already run. Its general, metrics, account, add-in, configuration
 * and registry sections query their sources afresh. Type library lookups open keys through
 * OpenKey, which splits a full path into a hive from GetRoot and a subkey path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Win32;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Core.Metrics;
using Melvimex.Internal.Utils;
using Melvimex.Legacy;
using Melvimex.Mail;
using Version = Melvimex.Communication.Api.Resources.Version.GetResponse;
using Melvimex.OfficePlugin.Metrics;
using System.Net.Http;
using Melvimex.Internal.HttpsRequestValidation;
using Melvimex.Common.Types;
using AddIn = Melvimex.Common.Types.OutlookAddin;

namespace Melvimex.Internal.WPF.Wrappers
{
    public class TroubleshootHelper : NotifyImpl
    {
        /// <summary>
        /// These services are fetched from MelvimexCore once, when the helper is constructed.
        /// GetMetrics treats a null _metricExporter as metrics being disabled.
        /// </summary>
        protected readonly IApiClientFactory _melvimexApiClientFactory = MelvimexCore.Get<IApiClientFactory>();
        protected readonly IPluginCaller _melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();
        protected readonly IMelvimexResourceProvider _melvimexResourceProvider = MelvimexCore.Get<IMelvimexResourceProvider>();
        protected readonly StringMetricsExporter _metricExporter = MelvimexCore.Get<StringMetricsExporter>();
        protected readonly IOutlookEventMetrics _outlookEventMetrics = MelvimexCore.Get<IOutlookEventMetrics>();
        /// <summary>
        /// GetRegistryValuesForUser fills this with the LoadBehavior strings under the keys "HKCU
        /// LoadBehavior" and "HKLM LoadBehavior". A value is null when its key or value is missing.
        /// HandleDiagnosticChecks parses the values and GetRegistryEntriesInfo prints every pair.
        /// </summary>
        private readonly Dictionary<string, string> RegistryValues = new Dictionary<string, string>();
        /// <summary>
        /// Name and value pair that GetConfigurationInfo collects for each configuration property
        /// before writing the lines out.
        /// </summary>
        private class Setting
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }

        private bool _canAccessMelvimexAPI;

        /// <summary>
        /// Returns the count of GUI objects the given process holds. HandleDiagnosticChecks passes
        /// 0 to count GDI objects and 1 to count USER objects.
        /// </summary>
        [DllImport("User32")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        private bool _checking;

        private bool _hasConnectionErrors;

        private bool _hasMajorConnectionErrors;

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        private bool _isConnectedToInternet;

        private bool _isUsingProxy;

        private bool _loadBehaviorIsGood;

        private bool _manyOutlookAddins;

        private string _outlookAddinsErrorMessage;

        private string _outlookAddInsErrorTitle;

        private bool _SSLConnectionTestSuccessful;

        private bool _tooManyOutlookAddins;

        private string _typeLibErrors;

        private bool _validCertificate;

        private bool _windowsReportsConnection;
        /// <summary>
        /// Only CheckNetworkListConnectivity sets this, and it always assigns a new list, so the
        /// reference check in NetworkConnectivityStatements raises a change on every run.
        /// </summary>
        private IEnumerable<string> _networkListConnectivityStaments;

        /// <summary>
        /// The dispatcher goes to NotifyImpl. The status tracker is the only source
        /// GetLatestConnectionResults reads per-host API outcomes from.
        /// </summary>
        public TroubleshootHelper(System.Windows.Threading.Dispatcher dispatcher, IHostStatusTracker statusTracker) : base(dispatcher)
        {
            StatusTracker = statusTracker;
        }

        /// <summary>
        /// Each bindable flag in this class raises PropertyChanged only when the new value differs
        /// from the stored one, so setting the same result twice notifies once. CheckApiAccess sets
        /// this one, and a false value also makes HasMajorConnectionErrors true in
        /// HandleInternetChecks.
        /// </summary>
        public bool CanAccessMelvimexApi
        {
            get => _canAccessMelvimexAPI;

            set
            {
                if (_canAccessMelvimexAPI != value)
                {
                    _canAccessMelvimexAPI = value;

                    OnPropertyChanged("CanAccessMelvimexApi");
                }
            }
        }

        /// <summary>
        /// CheckCertificate copies this from CertificateSelector.IsCertificateValid on each run of
        /// HandleInternetChecks.
        /// </summary>
        public bool CertificateIsValid
        {
            get => _validCertificate;

            set
            {
                if (_validCertificate != value)
                {
                    _validCertificate = value;

                    OnPropertyChanged("CertificateIsValid");
                }
            }
        }

        /// <summary>
        /// True while the background task started by HandleChecks runs. Its finally block resets
        /// the flag even when a check throws, so bound views never stay in the checking state.
        /// </summary>
        public bool Checking
        {
            get => _checking;

            set
            {
                if (_checking != value)
                {
                    _checking = value;

                    OnPropertyChanged("Checking");
                }
            }
        }

        /// <summary>
        /// Plain auto-properties like this one raise no change notification. HandleDiagnosticChecks
        /// fills them and GetSystemInfo prints them; until that run they print as 0.
        /// </summary>
        public int GdiHandles { get; set; }

        /// <summary>
        /// HandleInternetChecks derives this from the four individual results; no single check sets
        /// it.
        /// </summary>
        public bool HasConnectionErrors
        {
            get => _hasConnectionErrors;

            set
            {
                if (_hasConnectionErrors != value)
                {
                    _hasConnectionErrors = value;

                    OnPropertyChanged("HasConnectionErrors");
                }
            }
        }

        public bool HasMajorConnectionErrors
        {
            get => _hasMajorConnectionErrors;

            set
            {
                if (_hasMajorConnectionErrors != value)
                {
                    _hasMajorConnectionErrors = value;

                    OnPropertyChanged("HasMajorConnectionErrors");
                }
            }
        }

        /// <summary>
        /// True only when both the Windows connectivity report and the HTTPS request succeeded.
        /// </summary>
        public bool IsConnectedToInternet
        {
            get => _isConnectedToInternet;

            set
            {
                if (_isConnectedToInternet != value)
                {
                    _isConnectedToInternet = value;

                    OnPropertyChanged("IsConnectedToInternet");
                }
            }
        }

        public bool IsUsingProxy
        {
            get => _isUsingProxy;

            set
            {
                if (_isUsingProxy != value)
                {
                    _isUsingProxy = value;

                    OnPropertyChanged("IsUsingProxy");
                }
            }
        }

        /// <summary>
        /// Result of the LoadBehavior parse in HandleDiagnosticChecks. It stays false unless one of
        /// the two registry values holds 1 or 3.
        /// </summary>
        public bool LoadBehaviorIsGood
        {
            get => _loadBehaviorIsGood;

            set
            {
                if (_loadBehaviorIsGood != value)
                {
                    _loadBehaviorIsGood = value;

                    OnPropertyChanged("LoadBehaviorIsGood");
                }
            }
        }

        public bool ManyOutlookAddins
        {
            get => _manyOutlookAddins;

            set
            {
                if (_manyOutlookAddins != value)
                {
                    _manyOutlookAddins = value;

                    OnPropertyChanged("ManyOutlookAddins");
                }
            }
        }

        public string OutlookAddinsErrorMessage
        {
            get => _outlookAddinsErrorMessage;

            set
            {
                if (_outlookAddinsErrorMessage != value)
                {
                    _outlookAddinsErrorMessage = value;

                    OnPropertyChanged("OutlookAddinsErrorMessage");
                }
            }
        }

        public string OutlookAddInsErrorTitle
        {
            get => _outlookAddInsErrorTitle;

            set
            {
                if (_outlookAddInsErrorTitle != value)
                {
                    _outlookAddInsErrorTitle = value;

                    OnPropertyChanged("OutlookAddInsErrorTitle");
                }
            }
        }

        private IHostStatusTracker StatusTracker { get; }

        /// <summary>
        /// Rebuilt from empty on each HandleDiagnosticChecks run, with one "Name: value" line per
        /// process memory counter. It is null before the first run, and GetSystemInfo then adds a
        /// null item.
        /// </summary>
        public string ProcessLog { get; set; }

        /// <summary>
        /// PingSSLInternetCheck sets this to true when the HTTPS stream opens and to false on a
        /// WebException.
        /// </summary>
        public bool SSLConnectionTestSuccessful
        {
            get => _SSLConnectionTestSuccessful;

            set
            {
                if (_SSLConnectionTestSuccessful != value)
                {
                    _SSLConnectionTestSuccessful = value;

                    OnPropertyChanged("SSLConnectionTestSuccessful");
                }
            }
        }

        public bool TooManyOutlookAddins
        {
            get => _tooManyOutlookAddins;

            set
            {
                if (_tooManyOutlookAddins != value)
                {
                    _tooManyOutlookAddins = value;

                    OnPropertyChanged("TooManyOutlookAddins");
                }
            }
        }

        /// <summary>
        /// Text built by CheckTypeLibs: an "OK! " or "ERROR! " prefix, followed by the required and
        /// found versions of each type library located.
        /// </summary>
        public string TypeLibErrors
        {
            get => _typeLibErrors;

            set
            {
                if (_typeLibErrors != value)
                {
                    _typeLibErrors = value;

                    OnPropertyChanged("TypeLibErrors");
                }
            }
        }

        public int UserHandles { get; set; }

        /// <summary>
        /// These quotas are read from the registry in HandleDiagnosticChecks. They are 0 when the
        /// value is absent or is not stored as an integer.
        /// </summary>
        public long WindowsGDISettings { get; set; }
        public bool WindowsReportsConnection
        {
            get => _windowsReportsConnection;

            set
            {
                if (_windowsReportsConnection != value)
                {
                    _windowsReportsConnection = value;

                    OnPropertyChanged("WindowsReportsConnection");
                }
            }
        }

        /// <summary>
        /// Compared by reference, so assigning a new list with the same statements still raises a
        /// change.
        /// </summary>
        public IEnumerable<string> NetworkConnectivityStatements
        {
            get => _networkListConnectivityStaments;

            set
            {
                if (!ReferenceEquals(_networkListConnectivityStaments, value))
                {
                    _networkListConnectivityStaments = value;

                    OnPropertyChanged("NetworkConnectivityStatements");
                }
            }
        }

        public string WindowsSettings { get; set; }

        public long WindowsUserSettings { get; set; }

        /// <summary>
        /// Numeric values of an add-in's LoadBehavior registry setting. HandleDiagnosticChecks
        /// counts only LoadedNoAutoLoad (1) and LoadedAutoLoad (3) as good.
        /// </summary>
        private enum LoadBehavior
        {
            UnloadedNoAutoLoad = 0,
            LoadedNoAutoLoad = 1,
            UnloadedAutoLoad = 2,
            LoadedAutoLoad = 3,
            UnloadedOnDemand = 8,
            LoadedOnDemand = 9,
            LoadedOneTimeThenOnDemand = 16
        }


        private List<string> _latestConnectionResults;

        /// <summary>
        /// SetLatestConnectionResults stores a snapshot of per-host API outcomes here. Unlike the
        /// flag properties, this setter raises a change on every assignment, even when the list is
        /// equal.
        /// </summary>
        public List<string> LatestConnectionResults
        {
            get => _latestConnectionResults;
            private set
            {
                _latestConnectionResults = value;
                OnPropertiesChanged(nameof(LatestConnectionResults));
            }
        }

        public string DetermineWhetherTypeLibHasError(List<TypeLibVersionHolder> typeLibVersions)
        {
            // Holds one entry per type library: whether its required version equals the highest
            // found version, with Max picking the highest name in string order. Example: required
            // "9.6" with found "9.5" and "9.6" gives Max "9.6", a match, so the result is "OK! ".
            List<bool> versionComparisons = new List<bool>();
            typeLibVersions.ForEach(typeLib => versionComparisons.Add(RequiredVersionIsFoundVersion(typeLib.RequiredVersion, typeLib.AvailableVersions.Max())));

            // An empty list counts as an error, so finding no type library at all yields "ERROR!
            // ". Otherwise every comparison must be true.
            if (!(versionComparisons.Count > 0) || !(versionComparisons.All(version => version)))
            {
                return "ERROR! ";
            }
            else
            {
                return "OK! ";
            }
        }

        /// <summary>
        /// The sections are added in this fixed order and all go into one list. If any step throws,
        /// the catch ends the log, but the sections already added are still returned.
        /// Before HandleInternetChecks has run, NetworkConnectivityStatements is null and the
        /// Internet section lists no network statements.
        /// </summary>
        public List<string> GetTroubleShooterLogs()
        {
            List<string> logItems = new List<string>();

            try
            {
                // Get general info
                logItems.AddRange(GetGeneralInfo());
                // Each section is followed by an Info log entry, so the application log shows the
                // last section that finished if a later one hangs or throws.
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting General info in Troubleshoorterlog", ELogLevel.Info);

                // Get Internet info
                logItems.AddRange(GetInternetInfo());
                // The Internet section just added reads flags that HandleInternetChecks stored
                // earlier. Any flag not yet set reads as false.
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Internet info in Troubleshoorterlog", ELogLevel.Info);

                // Get connection search results
                logItems.AddRange(GetLatestConnectionResults());
                // These connection results come from a fresh StatusTracker query, not from the
                // LatestConnectionResults snapshot, so they are current even if
                // HandleInternetChecks never ran.
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting latest connection results in Troubleshoorterlog", ELogLevel.Info);

                // Get Metrics info
                logItems.AddRange(GetMetrics());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Metrics info in Troubleshoorterlog", ELogLevel.Info);

                // Get Account info
                logItems.AddRange(GetAccountInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Account info in Troubleshoorterlog", ELogLevel.Info);

                // Get Account modes
                MelvimexCore.Get<ILogger>().LogMessage("Getting Account modes in Troubleshoorterlog, if there are many accounts, this may take a while", ELogLevel.Info);
                // GetAccountModes catches its own exceptions, so a failing mode lookup adds an
                // error line instead of ending the whole log.
                logItems.AddRange(GetAccountModes());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Account modes in Troubleshoorterlog", ELogLevel.Info);

                // Get System info
                logItems.AddRange(GetSystemInfo());
                // The System section prints values left by HandleDiagnosticChecks. Without a prior
                // HandleChecks it shows zeros and a null process log.
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting System info in Troubleshoorterlog", ELogLevel.Info);

                // Get Registry entries info
                logItems.AddRange(GetRegistryEntriesInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting RegistryEntries info in Troubleshoorterlog", ELogLevel.Info);

                // Get TypeLib entries info
                logItems.AddRange(GetTypeLibEntriesInfo());
                // TypeLibErrors is set by CheckTypeLibs inside HandleInternetChecks, so this
                // section is a null item until those checks have run.
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting TypeLibEntries info in Troubleshoorterlog", ELogLevel.Info);

                // Get Addins info
                logItems.AddRange(GetAddInsInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Addins info in Troubleshoorterlog", ELogLevel.Info);

                // Get Configuration info
                logItems.AddRange(GetConfigurationInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Configuration info in Troubleshoorterlog", ELogLevel.Info);

                // Get Registry info
                logItems.AddRange(GetRegistryInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Registry info in Troubleshoorterlog", ELogLevel.Info);
            }
            catch (Exception exception)
            {
                // The exception is only logged and not rethrown, so the caller always receives a
                // list.
                MelvimexCore.Get<ILogger>().LogException(exception);
            }

            return logItems;
        }

        private IEnumerable<string> GetMetrics()
        {
            // The heading is added first, so even the disabled case returns a labelled section.
            List<string> metricString = new List<string>
            {
                "------------------Metrics------------------"
            };

            // A null exporter produces a short "Metrics disabled" section instead of a
            // NullReferenceException.
            if (_metricExporter == null)
            {
                metricString.Add("Metrics disabled");
                metricString.Add("\r\n");
                return metricString;
            }

            // The flush runs before GetFormattedMetrics, so the text is taken after it. The
            // null-conditional skips the flush when the event metrics service is absent.
            _outlookEventMetrics?.ForceFlush();
            // Splitting on both "\r\n" and "\n" gives one list entry per line, whichever line
            // ending the text uses. "\r\n" is listed first, so it wins where both separators match
            // and no stray "\r" is left.
            var formattedMetrics = _metricExporter.GetFormattedMetrics().Split(["\r\n", "\n"], StringSplitOptions.None);
            metricString.AddRange(formattedMetrics);
            metricString.Add("\r\n");
            return metricString;
        }

        public void HandleChecks()
        {
            // The checks run on a task from ITaskScheduler and this method returns at once.
            // Callers learn that the run has finished when Checking changes back to false.
            MelvimexCore.Get<ITaskScheduler>().RunAndForget(() =>
            {
                try
                {
                    Checking = true;
                    // The internet checks run first, so an exception from them skips
                    // HandleDiagnosticChecks for this run.
                    HandleInternetChecks();
                    HandleDiagnosticChecks();
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
                finally
                {
                    Checking = false;
                }
            });
        }

        public void HandleDiagnosticChecks()
        {
            // Loads the LoadBehavior strings into RegistryValues before they are parsed below.
            GetRegistryValuesForUser();

            RegistryValues.TryGetValue("HKCU LoadBehavior", out string hkcuLoadBehavior);
            RegistryValues.TryGetValue("HKLM LoadBehavior", out string hklmLoadBehavior);

            // A missing or non-numeric value fails to parse and leaves its int at 0. That matches
            // neither accepted value, so it cannot make the result true on its own.
            bool hkcuLoadBehaviorParsed = int.TryParse(hkcuLoadBehavior, out int hkcuLoadBehaviorInt);
            bool hklmLoadBehaviorParsed = int.TryParse(hklmLoadBehavior, out int hklmLoadBehaviorInt);

            // Example: HKCU "3" and no HKLM value gives a parsed HKCU value equal to
            // LoadedAutoLoad, so true. HKCU "2" with HKLM "16" gives false.
            LoadBehaviorIsGood = (hkcuLoadBehaviorParsed || hklmLoadBehaviorParsed) &&
                                 (
                                    hkcuLoadBehaviorInt == (int)LoadBehavior.LoadedNoAutoLoad ||
                                    hklmLoadBehaviorInt == (int)LoadBehavior.LoadedNoAutoLoad ||
                                    hkcuLoadBehaviorInt == (int)LoadBehavior.LoadedAutoLoad ||
                                    hklmLoadBehaviorInt == (int)LoadBehavior.LoadedAutoLoad
                                 );

            // The counters describe the process this code runs in. The Process object is disposed
            // once they are read.
            using (Process process = Process.GetCurrentProcess())
            {
                GdiHandles = GetGuiResources(process.Handle, 0);
                UserHandles = GetGuiResources(process.Handle, 1);
                // Reset before appending so repeated runs do not pile up lines.
                ProcessLog = string.Empty;
                ProcessLog += "HandleCount: " + process.HandleCount + "\r\n";
                ProcessLog += "NonpagedSystemMemorySize64: " + process.NonpagedSystemMemorySize64 + "\r\n";
                ProcessLog += "PagedMemorySize64: " + process.PagedMemorySize64 + "\r\n";
                ProcessLog += "PagedSystemMemorySize64: " + process.PagedSystemMemorySize64 + "\r\n";
                ProcessLog += "PeakPagedMemorySize64: " + process.PeakPagedMemorySize64 + "\r\n";
                ProcessLog += "PeakVirtualMemorySize64: " + process.PeakVirtualMemorySize64 + "\r\n";
                ProcessLog += "PeakWorkingSet64: " + process.PeakWorkingSet64 + "\r\n";
                ProcessLog += "PrivateMemorySize64: " + process.PrivateMemorySize64 + "\r\n";
                ProcessLog += "VirtualMemorySize64: " + process.VirtualMemorySize64 + "\r\n";
            }

            // Registry.GetValue returns null when the key is missing and the given default when
            // the value is missing. The casts with ?? turn both cases, and values of another type,
            // into empty text or 0.
            WindowsSettings = Registry.GetValue("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Session Manager\\SubSystems", "windows", "") as string ?? string.Empty;
            WindowsGDISettings = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Windows", "GDIProcessHandleQuota", 0) as int? ?? default(int);
            WindowsUserSettings = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Windows", "USERProcessHandleQuota", 0) as int? ?? default(int);
        }


        private void CheckNetworkListConnectivity()
        {
            try
            {
                // Creates the COM object for this class id and calls GetConnectivity late-bound
                // through dynamic. A failure in creating or calling it lands in the catch below.
                Type networkListManagerType = Type.GetTypeFromCLSID(new Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"));
                dynamic networkListManager = Activator.CreateInstance(networkListManagerType);
                ConnectivityStates connectivity = (ConnectivityStates)networkListManager.GetConnectivity();
                // This early return sets WindowsReportsConnection to false first, so no value from
                // an earlier run is kept.
                if (connectivity == ConnectivityStates.Disconnected)
                {
                    WindowsReportsConnection = false;
                    NetworkConnectivityStatements = new List<string>() { "All networks disconnected" };
                    return;
                }
                // Internet reachability over either protocol counts as connected. Subnet or
                // local-network flags alone leave this false.
                WindowsReportsConnection = connectivity.HasFlag(ConnectivityStates.IPv4Internet) ||
                    connectivity.HasFlag(ConnectivityStates.IPv6Internet);

                List<string> statements = new List<string>();
                // Statements follow a fixed order: no-traffic notes, then the IPv4 subnet,
                // routed-network and Internet lines, then the IPv6 ones. Each protocol always gets
                // exactly one Internet line, either positive or negative.
                if (connectivity.HasFlag(ConnectivityStates.IPv4NoTraffic))
                {
                    statements.Add("There is connectivity to a network, but the service cannot detect any IPv4 Network Traffic.");
                }
                if (connectivity.HasFlag(ConnectivityStates.IPv6NoTraffic))
                {
                    statements.Add("There is connectivity to a network, but the service cannot detect any IPv6 Network Traffic.");
                }
                if (connectivity.HasFlag(ConnectivityStates.IPv4Subnet))
                {
                    statements.Add("There is connectivity to the local subnet using the IPv4 protocol.");
                }
                if (connectivity.HasFlag(ConnectivityStates.IPv4LocalNetwork))
                {
                    statements.Add("There is connectivity to a routed network using the IPv4 protocol.");
                }
                if (connectivity.HasFlag(ConnectivityStates.IPv4Internet))
                {
                    statements.Add("There is connectivity to the Internet using the IPv4 protocol.");
                }
                else
                {
                    statements.Add("There is no connectivity to the Internet using the IPv4 protocol.");
                }

                if (connectivity.HasFlag(ConnectivityStates.IPv6Subnet))
                {
                    statements.Add("There is connectivity to the local subnet using the IPv6 protocol.");
                }
                if (connectivity.HasFlag(ConnectivityStates.IPv6LocalNetwork))
                {
                    statements.Add("There is connectivity to a local network using the IPv6 protocol.");
                }
                if (connectivity.HasFlag(ConnectivityStates.IPv6Internet))
                {
                    statements.Add("There is connectivity to the Internet using the IPv6 protocol.");
                }
                else
                {
                    statements.Add("There is no connectivity to the Internet using the IPv6 protocol.");
                }

                NetworkConnectivityStatements = statements;
            }
            catch (Exception ex)
            {
                // On failure the statements hold only the error message, and
                // WindowsReportsConnection keeps whatever value it had before.
                NetworkConnectivityStatements = new List<string>() { $"Determining network state failed: {ex.Message}" };
            }            
        }

        public void HandleInternetChecks()
        {
            // Each check stores its result in a property. The aggregate flags at the end read
            // those properties, so they must stay after every check.
            PingSSLInternetCheck();

            CheckApiAccess();

            ProxyCheck();

            CheckCertificate();

            // CheckTypeLibs only reads registry keys, but it runs here, so TypeLibErrors refreshes
            // with the internet checks and not with HandleDiagnosticChecks.
            CheckTypeLibs();

            CheckNetworkListConnectivity();

            // The snapshot is taken after the checks, so an API call made by CheckApiAccess can
            // already appear in it.
            SetLatestConnectionResults();

            // Example: Windows connected, HTTPS ok, API reachable and certificate invalid gives
            // HasConnectionErrors true, HasMajorConnectionErrors false and IsConnectedToInternet
            // true.
            HasConnectionErrors = !WindowsReportsConnection ||
                                 !SSLConnectionTestSuccessful ||
                                 !CanAccessMelvimexApi ||
                                 !CertificateIsValid;

            // Only an unreachable API counts as a major error; proxy use never affects any of
            // these flags.
            HasMajorConnectionErrors = !CanAccessMelvimexApi;

            IsConnectedToInternet = WindowsReportsConnection && SSLConnectionTestSuccessful;
        }

        private void SetLatestConnectionResults()
        {
            LatestConnectionResults = GetLatestConnectionResults();
        }

        private List<string> GetLatestConnectionResults()
        {
            // For each host, collects its last success, last non-success response and last error.
            // It drops those without a time, converts the rest to local time and sorts them newest
            // first. The first becomes the headline status and the rest the follow-up lines.
            var connectionResultsByTimeOrdered = StatusTracker.HostStatuses
                .Select(entry =>
                {
                    var timestamps = new List<(string, DateTimeOffset?)>();
                    timestamps.Add(("success", entry.Value.LastSuccess));
                    timestamps.Add(("normal non-success response", entry.Value.LastFailure));
                    timestamps.Add(("error", entry.Value.LastError));
                    return (entry, timestamps);
                })
                .Select(i => (acb: i, sortedTimestamps: i.timestamps.Where(t => t.Item2.HasValue).Select(t => (t.Item1, t.Item2.Value.ToLocalTime().DateTime)).OrderByDescending(t => t.Item2)))
                .Select(i => (acb: i, lastStatus: i.sortedTimestamps.FirstOrDefault()))
                .Select(i => (Hostname: i.acb.acb.entry.Key, LastStatus: i.lastStatus.Item1, LastTime: i.lastStatus.Item2, NextStatuses: i.acb.sortedTimestamps.Skip(1).ToList()));

            var connectionResults = new List<string>() { "------------------Last API results------------------" };
            // Example: host "api" with a success at 10:00, an error at 09:00 and no failure gives
            // "api: success at 10:00". Next comes "error at 09:00", indented by the host name's
            // length plus two spaces, and then a blank line.
            foreach (var statusForOneHost in connectionResultsByTimeOrdered)
            {
                // A host with no timestamp at all gets a default tuple from FirstOrDefault, so its
                // line shows an empty status at DateTime.MinValue.
                connectionResults.Add($"{statusForOneHost.Hostname}: {statusForOneHost.LastStatus} at {statusForOneHost.LastTime}");
                // Padding follow-up lines by the host name's length lines their status words up
                // under the headline status.
                string blanks = new string(' ', statusForOneHost.Hostname.Length);
                connectionResults.AddRange(statusForOneHost.NextStatuses.Select(t => $"{blanks}  {t.Item1} at {t.Item2}"));
                connectionResults.Add("");
            }
            return connectionResults;
        }

        private List<string> GetGeneralInfo()
        {
            // The date uses the current culture's default DateTime format.
            string time = DateTime.Now.ToString();
            var outlookVersion = SystemConfigurationManager.Instance.Get().AddinHostVersion;
            // Environment.Version is the runtime version, printed with four components.
            var planVersion = Environment.Version.ToString(4);
            var fullVersion = SystemConfigurationManager.Instance.Get().AssemblySemanticVersion;
            var informationalVersion = SystemConfigurationManager.Instance.Get().AssemblyInformationalVersion;

            // A missing .NET Framework registry value gives null from ?.ToString(), which
            // concatenates as empty text after the label.
            List<string> generalLogItems = new List<string>
            {
                "------------------General info------------------",
                "Date: " + time,
                "Outlook version: " + SystemConfigurationManager.Instance.Get().OutlookVersionYearString + " (" + outlookVersion + ")",
                ".Net CLR version: " + planVersion,
                ".Net Full version: " + Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", "Version", null)?.ToString(),
                ".Net Release version: " + Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full", "Release", null)?.ToString(),
                "Plugin version: " + fullVersion,
                "Plugin informational version: " + informationalVersion,
                "\r\n"
            };
            return generalLogItems;
        }

        private List<string> GetInternetInfo()
        {
            // Each flag becomes a fixed phrase. Flags not yet set by a check read as false and
            // print as the negative phrase.
            string windowsReportsConnection = WindowsReportsConnection ? "Ok" : "Failed";
            string isUsingProxy = IsUsingProxy ? "Is using a Proxy" : "Is not using a proxy";
            string sslConnectionTestSuccessful = SSLConnectionTestSuccessful ? "Ok" : "Failed";
            string canAccessMelvimexApi = CanAccessMelvimexApi ? "Ok" : "Failed";
            string certificateIsValid = CertificateIsValid ? "Ok" : "Failed";

            List<string> internetLogItems = new List<string>
            {
                "------------------Internet checks------------------"
            };
            internetLogItems.AddRange(NetworkConnectivityStatements ?? Enumerable.Empty<string>());
            internetLogItems.AddRange(new List<string>()
            {
                "Windows internet check: " + windowsReportsConnection,
                "Proxy check: " + isUsingProxy,
                "HTTPS check: " + sslConnectionTestSuccessful,
                "Melvimex API check: " + canAccessMelvimexApi,
                "Melvimex security certificate: " + certificateIsValid,
                "\r\n"
            });
            return internetLogItems;
        }

        private List<string> GetAccountInfo()
        {
            // Each Count below enumerates its own query over accounts again.
            IEnumerable<IAccount> accounts = MelvimexCore.Get<AccountRepository>().GetAll();
            IEnumerable<EmailAddress> outlookAccounts = accounts.Select(a => a.EmailAddress);
            IEnumerable<EmailAddress> melvimexAccounts = accounts.Where(a => a.IsValidAccount).Select(a => a.EmailAddress);
            // An account counts as signed in when it or its delegate is logged in. HasDelegate is
            // checked first, so Delegate is read only when it is present.
            IEnumerable<EmailAddress> melvimexSignedInAccounts = accounts.Where(a => a.IsLoggedIn || (a.HasDelegate && a.Delegate.IsLoggedIn)).Select(a => a.EmailAddress);
            int countOlAccounts = outlookAccounts.Count();
            int countMelvimexAccounts = melvimexAccounts.Count();
            int countMelvimexSignedInAccounts = melvimexSignedInAccounts.Count();
            List<string> accountLogItems = new List<string>
            {
                "------------------Account checks------------------",
                "# Melvimex accounts: " + countMelvimexAccounts,
                "# Melvimex signed in accounts: " + countMelvimexSignedInAccounts,
                "# Outlook accounts: " + countOlAccounts,
                "\r\n"
            };
            return accountLogItems;
        }

        private List<string> GetSystemInfo()
        {
            // ProcessLog enters as one multi-line item, so its counters print as a block inside
            // this section.
            List<string> systemLogItems = new List<string>
            {
                "------------------System checks------------------",
                "# GDI objects: " + GdiHandles,
                "# User objectss: " + UserHandles,
                "Windows GDI quotum: " + WindowsGDISettings,
                "Windows User quotum: " + WindowsUserSettings,
                "Windows settings: " + WindowsSettings,
                ProcessLog,
                "\r\n"
            };
            return systemLogItems;
        }

        private List<string> GetRegistryEntriesInfo()
        {
            List<string> registryValuesLogItems = new List<string>
            {
                "------------------Registry entries------------------"
            };
            // Lists each stored LoadBehavior entry, with nothing after the colon when the value
            // was null. Before GetRegistryValuesForUser runs, the section has only its heading and
            // trailing line break.
            foreach (KeyValuePair<string, string> kvp in RegistryValues)
            {
                registryValuesLogItems.Add(kvp.Key + ": " + kvp.Value);
            }
            registryValuesLogItems.Add("\r\n");
            return registryValuesLogItems;
        }

        private List<string> GetTypeLibEntriesInfo()
        {
            // TypeLibErrors is null until CheckTypeLibs runs, and in that case it enters the list
            // as a null item.
            List<string> typeLibLogItems = new List<string>
            {
                "------------------TypeLib entries------------------",
                TypeLibErrors,
                "\r\n"
            };
            return typeLibLogItems;
        }

        private List<string> GetAddInsInfo()
        {
            // Connected add-ins are listed first, then every other one, each by name under its own
            // marker line. The list is filtered once for each group.
            List<AddIn> addIns = _melvimexPluginCaller.GetListOfOutLookAddins();
            List<string> addInsLogItems = new List<string>
            {
                "------------------Add-ins------------------",
                "***Connected***"
            };
            foreach (AddIn addIn in addIns.Where(a => a.IsConnected))
            {
                addInsLogItems.Add(addIn.AddInName);
            }
            addInsLogItems.Add("***Inactive or disabled***");
            foreach (AddIn addIn in addIns.Where(a => !a.IsConnected))
            {
                addInsLogItems.Add(addIn.AddInName);
            }
            addInsLogItems.Add("\r\n");
            return addInsLogItems;
        }

        private List<string> GetConfigurationInfo()
        {
            // Reads the current configuration once and reports the public properties declared on
            // ISystemConfigurationInSettings.
            var config = SystemConfigurationFacade.CurrentValue;
            List<Setting> settings = new List<Setting>();
            List<string> logText = new List<string> { "------------------ZOFP settings------------------" };
            // Each label is the resource string for "SystemConfiguration." plus the property name,
            // and a null value prints as "NO VALUE". A property whose lookup or read throws is
            // left out, and its exception message goes into logText instead.
            typeof(ISystemConfigurationInSettings).GetProperties().Map(p =>
            {
                try
                {
                    settings.Add(new Setting { Name = _melvimexResourceProvider.GetString($"SystemConfiguration.{p.Name}"), Value = p.GetValue(config) != null ? p.GetValue(config).ToString() : "NO VALUE" });
                }
                catch (Exception ex)
                {
                    logText.Add(ex.Message);
                }
            });

            // Settings are written after the reflection pass, so any error messages appear
            // directly under the heading, ahead of all setting lines.
            foreach (Setting setting in settings)
            {
                logText.Add(setting.Name + ": " + setting.Value);
            }

            logText.Add("\r\n");
            return logText;
        }

        private List<string> GetRegistryInfo()
        {
            // Every value is read inside one list initializer, so an exception discards all lines
            // and the catch returns only the heading and the message.
            try
            {
                // A missing key or value prints as empty text after its label.
                return new List<string>()
                {
                    "------------------Registry values------------------",

                    $"HKEY_CURRENT_USER\\SOFTWARE\\Melvimex\\OfficePlugin\\Settings: ",
                    $"DoNotShowTutorials: {Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", "DoNotShowTutorials", null)?.ToString()}",
                    $"ShortRefreshTokenTTLHours: {Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", "ShortRefreshTokenTTLHours", null)?.ToString()}",
                    $"AutoEnableSsoAccounts: {Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", "AutoEnableSsoAccounts", null)?.ToString()}",
                    $"TryAutoReloginSso: {Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", "TryAutoReloginSso", null)?.ToString()}",

                    $"HKEY_CURRENT_USER\\Software\\Microsoft\\Office\\Outlook\\Addins\\MelvimexOfficePlugin.AddinModule: ",
                    $"LoadBehavior: {Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Addins\MelvimexOfficePlugin.AddinModule", "LoadBehavior", null)?.ToString()}",

                    $"-----Outlook2013-----",
                    $"HKEY_CURRENT_USER\\Software\\Policies\\Microsoft\\office\\15.0\\outlook\\resiliency\\AddinList: ",
                    $"MelvimexOfficePlugin.AddinModule: {Registry.GetValue(@"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\15.0\outlook\resiliency\AddinList", "MelvimexOfficePlugin.AddinModule", null)?.ToString()}",

                    $"HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Office\\15.0\\Outlook\\Resiliency\\DoNotDisableAddinList: ",
                    $"MelvimexOfficePlugin.AddinModule: {Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\15.0\Outlook\Resiliency\DoNotDisableAddinList", "MelvimexOfficePlugin.AddinModule", null)?.ToString()}",

                    $"-----Outlook2016 & 1019-----",
                    $"HKEY_CURRENT_USER\\Software\\Policies\\Microsoft\\office\\16.0\\outlook\\resiliency\\AddinList: ",
                    $"MelvimexOfficePlugin.AddinModule: {Registry.GetValue(@"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\16.0\outlook\resiliency\AddinList", "MelvimexOfficePlugin.AddinModule", null)?.ToString()}",

                    $"HKEY_CURRENT_USER\\Software\\Microsoft\\Office\\16.0\\Outlook\\Resiliency\\DoNotDisableAddinList: ",
                    $"MelvimexOfficePlugin.AddinModule: {Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Outlook\Resiliency\DoNotDisableAddinList", "MelvimexOfficePlugin.AddinModule", null)?.ToString()}",
                };
            }
            catch (Exception ex)
            {
                return new List<string>()
                {
                    "------------------Registry values------------------",
                    $"Error occurred while reading registry values: {ex.Message}",
                };
            }
        }

        private void CheckApiAccess()
        {
            try
            {
                // If the factory's client is not an ApiClient, the cast yields null. The resulting
                // exception is caught below and counts as a failure.
                var client = _melvimexApiClientFactory.Create() as ApiClient;
                // Task.Run puts the call on the thread pool, and GetResult blocks until it
                // completes, rethrowing a failure as its own exception and not as an
                // AggregateException.
                Version getResponse = Task.Run(() => client.Version.Get()).GetAwaiter().GetResult();
                CanAccessMelvimexApi = getResponse.HasOKContent();
            }
            catch (HttpRequestException ex)
            {
                CanAccessMelvimexApi = false;
                // Request failures that wrap a WebException are logged at Verbose and other HTTP
                // request failures at the default level. Both set the flag to false.
                if (ex.InnerException is WebException)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Verbose);
                }
                else
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
            }
            catch (Exception ex)
            {
                CanAccessMelvimexApi = false;
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        private void CheckCertificate()
        {
            CertificateIsValid = CertificateSelector.IsCertificateValid;
        }

        private TypeLibVersionHolder CheckIterfaceTypeLib(string interfaceGuid)
        {
            // Finds which type library the interface belongs to. It then looks for that library's
            // registration under HKCR\TypeLib first and its WOW6432Node counterpart second.
            Tuple<string, string, string> typeLibGuidAndVersion = GetInterfaceTypeLib(interfaceGuid);
            if (typeLibGuidAndVersion != null)
            {
                string guid = typeLibGuidAndVersion.Item1;
                List<string> typeLibRegistryEntries = [@"HKEY_CLASSES_ROOT\TypeLib\" + guid, @"HKEY_CLASSES_ROOT\WOW6432Node\TypeLib\" + guid];
                // The first path whose key exists and has at least one subkey wins. The names of
                // those subkeys are taken as the registered versions.
                string foundTypeLibEntry = typeLibRegistryEntries.FirstOrDefault(k =>
                {
                    using (RegistryKey registryKey = OpenKey(k))
                    {
                        return registryKey != null ? registryKey.GetSubKeyNames().Length > 0 : false;
                    }
                });
                if (foundTypeLibEntry != null)
                {
                    // The chosen key is opened again to read its subkey names. The holder bundles
                    // the library GUID, the version from the interface's TypeLib key, the
                    // interface name, those versions and the key path.
                    using (RegistryKey registryKey = OpenKey(foundTypeLibEntry))
                    {
                        if (registryKey != null)
                        {
                            List<string> versions = registryKey.GetSubKeyNames().ToList<string>();
                            return new TypeLibVersionHolder(typeLibGuidAndVersion.Item1, typeLibGuidAndVersion.Item2, typeLibGuidAndVersion.Item3, versions, foundTypeLibEntry);
                        }
                    }
                }
            }
            // Returns null when the interface or its type library registration is missing;
            // CheckTypeLibs drops such entries.
            return null;
        }

        private void CheckTypeLibs()
        {
            List<string> typeLibInterfaces = [
                "000C03A7-0000-0000-C000-000000000046",
                "00063034-0000-0000-C000-000000000046"
            ];
            // Interfaces without a registered type library are dropped. If both are missing, the
            // list is empty and the result is "ERROR! " with nothing after it.
            List<TypeLibVersionHolder> typeLibVersions = typeLibInterfaces.Select(CheckIterfaceTypeLib).Where(x => x != null).ToList();

            string typeLibError = DetermineWhetherTypeLibHasError(typeLibVersions);

            // Example: one library requiring "9.6" with versions "9.5" and "9.6" gives "OK!
            // Required version: 9.6. Found versions: 9.5, 9.6". Further libraries are joined with
            // "; ".
            string val = typeLibError + string.Join("; ", typeLibVersions.Select(d => $"Required version: {d.RequiredVersion}. Found versions: {string.Join(", ", d.AvailableVersions)}"));
            TypeLibErrors = val;
        }

        private Tuple<string, string, string> GetInterfaceTypeLib(string interfaceGuid)
        {
            // Candidate interface keys under HKCR and its WOW6432Node view; the GUID is wrapped in
            // braces here, unlike the type library paths built in CheckIterfaceTypeLib.
            List<string> interfacePossibilities = [
                @"HKEY_CLASSES_ROOT\Interface\{" + interfaceGuid + @"}", 
                @"HKEY_CLASSES_ROOT\WOW6432Node\Interface\{" + interfaceGuid + @"}",
            ];
            // Picks the first candidate key that exists and has a TypeLib subkey, so the
            // OpenSubKey below finds that subkey.
            string existingInterface = interfacePossibilities.FirstOrDefault(k =>
            {
                using (RegistryKey registryKey = OpenKey(k))
                {
                    return registryKey != null ? registryKey.GetSubKeyNames().Contains("TypeLib") : false;
                }
            });
            if (existingInterface != null)
            {
                using (RegistryKey? registryKey = OpenKey(existingInterface))
                {
                    if (registryKey != null)
                    {
                        // The interface key's default value is its name. The TypeLib subkey's
                        // default value is the library GUID, and its Version value is the required
                        // version.
                        string interfaceName = ((registryKey.GetValue(null) as string));
                        using (RegistryKey? typeLibRegistryKey = registryKey.OpenSubKey("TypeLib"))
                        {
                            string typelibGuid = (typeLibRegistryKey.GetValue(null) as string);
                            string typelibVersion = (typeLibRegistryKey.GetValue("Version") as string);
                            // The tuple order is (library GUID, version, interface name), and
                            // CheckIterfaceTypeLib reads the items by that position.
                            return Tuple.Create(typelibGuid, typelibVersion, interfaceName);
                        }
                    }
                }
            }
            return null;
        }

        private void GetRegistryValuesForUser()
        {
            RegistryKey hkcuResiliency = null;
            // A missing key leaves this null, and the null-conditional chain then stores a null
            // value.
            hkcuResiliency = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Office\Outlook\Addins\MelvimexOfficePlugin.AddinModule");
            string hkcuLoadBehavior = hkcuResiliency?.GetValue("LoadBehavior")?.ToString();
            // TryAdd leaves an existing entry untouched, so the value stored on the first run is
            // the one RegistryValues keeps for later runs.
            RegistryValues.TryAdd("HKCU LoadBehavior", hkcuLoadBehavior);

            RegistryKey hklmResiliency = null;
            hklmResiliency = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\Outlook\Addins\MelvimexOfficePlugin.AddinModule");
            string hklmLoadBehavior = hklmResiliency?.GetValue("LoadBehavior")?.ToString();
            RegistryValues.TryAdd("HKLM LoadBehavior", hklmLoadBehavior);
        }

        private RegistryKey GetRoot(string root)
        {
            // Accepts both the full hive name and its short form; any other text returns null.
            switch (root)
            {
                case "HKEY_CLASSES_ROOT":
                case "HKCR":

                    return Registry.ClassesRoot;

                case "HKCC":
                case "HKEY_CURRENT_CONFIG":

                    return Registry.CurrentConfig;

                case "HKEY_CURRENT_USER":
                case "HKCU":

                    return Registry.CurrentUser;

                case "HKPD":
                case "HKEY_PERFORMANCE_DATA":

                    return Registry.PerformanceData;

                case "HKEY_USERS":
                case "HKU":

                    return Registry.Users;

                case "HKLM":
                case "HKEY_LOCAL_MACHINE":

                    return Registry.LocalMachine;

                default:

                    return null;
            }
        }

        private RegistryKey OpenKey(string regEntry)
        {
            // Example: "HKEY_CLASSES_ROOT\TypeLib\{x}" splits into the root "HKEY_CLASSES_ROOT"
            // and the subkey path "TypeLib\{x}".
            string[] splitted = regEntry.Split('\\');
            string rootString = splitted.FirstOrDefault();
            if (splitted.Length > 1)
            {
                string subKeyPath = string.Join("\\", regEntry.Split('\\').Skip(1));
                using (RegistryKey registryKey = GetRoot(rootString))
                {
                    // OpenSubKey returns null when the subkey does not exist, and every caller
                    // checks for that.
                    return registryKey.OpenSubKey(subKeyPath);
                }
            }
            else
            {
                // A path with no backslash is treated as a bare hive name and returns that root
                // key.
                return GetRoot(rootString);
            }
        }

        private void PingSSLInternetCheck()
        {
            try
            {
                // Success needs only the HTTPS stream to open. Nothing is read from it, and
                // disposing the stream closes it.
                using (WebClient client = new WebClient())
                {
                    using (Stream stream = client.OpenRead("https://app.melvimex.example/api/version"))
                    {
                        SSLConnectionTestSuccessful = true;
                    }
                }
            }
            catch (WebException ex)
            {
                // Only WebException is caught here. Any other exception propagates out of
                // HandleInternetChecks and skips the remaining checks of that run.
                SSLConnectionTestSuccessful = false;
                MelvimexCore.Get<ILogger>().LogException(ex);
            }
        }

        /// <summary>
        /// This only ever sets IsUsingProxy to true. When the proxy is bypassed, GetProxy returns
        /// the same Uri, and the flag is left unchanged. Any exception, such as a malformed
        /// MelvimexApi value, also leaves it unchanged.
        /// </summary>
        private void ProxyCheck()
        {
            try
            {
                var winProxy = WebRequest.GetSystemWebProxy();
                var melvimexUri = new Uri(SystemConfigurationFacade.CurrentValue.MelvimexApi);

                Uri windowsProxyUri = winProxy.GetProxy(melvimexUri);
                if (melvimexUri != windowsProxyUri)
                {
                    IsUsingProxy = true;
                }
            }
            catch
            {
                // ignored
            }
        }

        private bool RequiredVersionIsFoundVersion(string requiredVersion, string maxFoundVersion)
        {
            // Both strings must parse as System.Version and be equal. Example: "9.6" and "9.6"
            // match, but "9.6" and "9.6.0" do not, because the missing build component differs
            // from 0. Null or unparsable text gives false.
            return System.Version.TryParse(requiredVersion, out var requiredVer) 
                && System.Version.TryParse(maxFoundVersion, out var maxFoundVer)
                && requiredVer == maxFoundVer;
        }

        private static IEnumerable<string> GetAccountModes()
        {
            // Lists each mailbox address as "address:Mode". On an exception the lines gathered so
            // far are kept, an error line is added and the trailing line break is left out.
            var accountModeList = new List<string> { "------------------Account modes------------------" };
            try
            {
                IEmailAddressUtilsFacade emailAddressUtilsFacade = MelvimexCore.Get<IEmailAddressUtilsFacade>();
                IAccountUtilsFacade accountUtilsFacade = MelvimexCore.Get<IAccountUtilsFacade>();
                IEnumerable<string> mailboxAddresses = accountUtilsFacade.GetMailboxAddresses();
                foreach (string s in mailboxAddresses)
                {
                    emailAddressUtilsFacade ??= MelvimexCore.Get<IEmailAddressUtilsFacade>();

                    AccountMode accountMode = emailAddressUtilsFacade.GetAccountMode(s);
                    accountModeList.Add($"{s}:{accountMode}");
                }
                accountModeList.Add("\r\n");
                return accountModeList;
            }
            catch (Exception ex)
            {
                accountModeList.Add($"Error occurred while getting account modes: {ex.Message}");
                return accountModeList;
            }
        }
    }
}
