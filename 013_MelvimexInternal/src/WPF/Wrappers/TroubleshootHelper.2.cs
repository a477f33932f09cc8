/*
 * Runs connectivity and local diagnostic checks and turns their results into troubleshooting text.
 * HandleChecks queues HandleInternetChecks and then HandleDiagnosticChecks on the task scheduler,
 * with Checking set while they run. Those checks write their results into change-notifying
 * properties and the RegistryValues dictionary. GetTroubleShooterLogs later reads that stored
 * state and also pulls account, add-in, configuration and registry data fresh. The log sections
 * about internet, system, type-library and registry entries therefore depend on HandleChecks
 * having finished first; before that they show false, zero, null or empty values.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Resources.Version;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Internal.HttpsRequestValidation;
using Melvimex.Internal.Utils;
using Melvimex.Legacy;

namespace Melvimex.Internal.WPF.Wrappers
{
    /// <summary>
    /// The private fields behind the properties hold the results of the most recent checks between
    /// runs: the check methods write them and the log-building methods read them.
    /// </summary>
    public class TroubleshootHelper : NotifyImpl
    {
        /// <summary>
        /// The dispatcher goes to the NotifyImpl base; the status tracker is kept for
        /// GetLatestConnectionResults, which reads its per-host timestamps.
        /// </summary>
        public TroubleshootHelper(Dispatcher dispatcher, IHostStatusTracker statusTracker) : base(dispatcher)
        {
            // StatusTracker is read only by GetLatestConnectionResults, so a tracker with no hosts
            // yields a section with just its heading.
            StatusTracker = statusTracker;
        }

        /// <summary>
        /// Resolved from the core service locator as the instance is built, since field
        /// initializers run before the constructor body. The factory is used by CheckApiAccess, the
        /// plugin caller by GetAddInsInfo and the resource provider by GetConfigurationInfo.
        /// </summary>
        protected readonly IApiClientFactory _melvimexApiClientFactory = MelvimexCore.Get<IApiClientFactory>();
        protected readonly IPluginCaller _melvimexPluginCaller = MelvimexCore.Get<IPluginCaller>();
        protected readonly IMelvimexResourceProvider _melvimexResourceProvider = MelvimexCore.Get<IMelvimexResourceProvider>();
        /// <summary>
        /// Filled by GetRegistryValuesForUser under the keys "HKCU LoadBehavior" and "HKLM
        /// LoadBehavior", parsed by HandleDiagnosticChecks and printed as is by
        /// GetRegistryEntriesInfo. A value is null when the registry key or its value is absent.
        /// </summary>
        private readonly Dictionary<string, string> RegistryValues = new Dictionary<string, string>();
        private bool _canAccessMelvimexAPI;
        private bool _checking;
        private bool _hasConnectionErrors;
        private bool _hasMajorConnectionErrors;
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
        /// Stays null until CheckNetworkListConnectivity has run; GetInternetInfo treats null as an
        /// empty list.
        /// </summary>
        private IEnumerable<string> _networkListConnectivityStaments;
        /// <summary>
        /// Set only through LatestConnectionResults, which SetLatestConnectionResults assigns
        /// during HandleInternetChecks.
        /// </summary>
        private List<string> _latestConnectionResults;

        /// <summary>
        /// Each notifying property below uses the same pattern: the setter raises OnPropertyChanged
        /// with the caller's property name only when the value actually changes. Assigning the same
        /// result twice therefore sends no second notification.
        /// </summary>
        public bool CanAccessMelvimexApi
        {
            get => _canAccessMelvimexAPI;
            set
            {
                if (_canAccessMelvimexAPI != value)
                {
                    _canAccessMelvimexAPI = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool CertificateIsValid
        {
            get => _validCertificate;
            set
            {
                if (_validCertificate != value)
                {
                    _validCertificate = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the background work started by HandleChecks is running; it is set back to
        /// false in a finally block even when a check throws.
        /// </summary>
        public bool Checking
        {
            get => _checking;
            set
            {
                if (_checking != value)
                {
                    _checking = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// GdiHandles, UserHandles, ProcessLog and the Windows settings values are plain
        /// auto-properties that raise no change notification. They are written by
        /// HandleDiagnosticChecks and only read when the log is built.
        /// </summary>
        public int GdiHandles { get; set; }

        public bool HasConnectionErrors
        {
            get => _hasConnectionErrors;
            set
            {
                if (_hasConnectionErrors != value)
                {
                    _hasConnectionErrors = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        public bool IsConnectedToInternet
        {
            get => _isConnectedToInternet;
            set
            {
                if (_isConnectedToInternet != value)
                {
                    _isConnectedToInternet = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        public bool LoadBehaviorIsGood
        {
            get => _loadBehaviorIsGood;
            set
            {
                if (_loadBehaviorIsGood != value)
                {
                    _loadBehaviorIsGood = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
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
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Null until HandleDiagnosticChecks runs; after that it holds one "Name: value" line per
        /// memory counter, each ending in CRLF.
        /// </summary>
        public string ProcessLog { get; set; }

        public bool SSLConnectionTestSuccessful
        {
            get => _SSLConnectionTestSuccessful;
            set
            {
                if (_SSLConnectionTestSuccessful != value)
                {
                    _SSLConnectionTestSuccessful = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        public string TypeLibErrors
        {
            get => _typeLibErrors;
            set
            {
                if (_typeLibErrors != value)
                {
                    _typeLibErrors = value;
                    OnPropertyChanged();
                }
            }
        }

        public int UserHandles { get; set; }
        /// <summary>
        /// Zero when the registry value is missing or is not stored as a 32-bit integer, because of
        /// the "as int? ?? 0" conversion in HandleDiagnosticChecks.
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
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// The setter compares references, so assigning any newly built list raises a notification
        /// even when its statements match the previous ones.
        /// </summary>
        public IEnumerable<string> NetworkConnectivityStatements
        {
            get => _networkListConnectivityStaments;
            set
            {
                if (_networkListConnectivityStaments != value)
                {
                    _networkListConnectivityStaments = value;
                    OnPropertyChanged();
                }
            }
        }

        public string WindowsSettings { get; set; }
        public long WindowsUserSettings { get; set; }

        [DllImport("User32")]
        private static extern int GetGuiResources(IntPtr hProcess, int uiFlags);

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

        private IHostStatusTracker StatusTracker { get; }

        /// <summary>
        /// Unlike the other properties, this setter notifies on every assignment, through
        /// OnPropertiesChanged, without comparing old and new values.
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

        /// <summary>
        /// Returns "OK! " only when at least one type library was found and, for each one, the
        /// required version equals the highest available version. For example, required "9.6" with
        /// available ["9.5", "9.6"] compares 9.6 with 9.6, which is a match. The prefix is joined
        /// to the details by CheckTypeLibs.
        /// </summary>
        public string DetermineWhetherTypeLibHasError(List<TypeLibVersionHolder> typeLibVersions)
        {
            var versionComparisons = new List<bool>();
            typeLibVersions.ForEach(typeLib =>
            {
                // Max on strings uses the default string comparer. AvailableVersions comes from
                // CheckIterfaceTypeLib, which only accepts keys with at least one subkey, so the
                // list is not empty here.
                versionComparisons.Add(RequiredVersionIsFoundVersion(typeLib.RequiredVersion, typeLib.AvailableVersions.Max()));
            });

            // All() on an empty list is true, so the Count check is what makes "no type library
            // found" produce "ERROR! ".
            if (versionComparisons.Count > 0 && versionComparisons.All(version => version == true))
            {
                return "OK! ";
            }

            return "ERROR! ";
        }

        /// <summary>
        /// Builds the full troubleshooting log as lines, section by section, in a fixed order,
        /// logging progress after each section. Sections that read check results show the state
        /// left by the last HandleChecks run.
        /// </summary>
        public List<string> GetTroubleShooterLogs()
        {
            var logs = new List<string>();
            // A single try covers every section, so an exception in one section skips all later
            // sections. The lines gathered up to that point are still returned.
            try
            {
                logs.AddRange(GetGeneralInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting General info in Troubleshoorterlog");
                // Builds from the flags and statements set by HandleInternetChecks. Before that,
                // NetworkConnectivityStatements is null and no network statements are listed.
                logs.AddRange(GetInternetInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Internet info in Troubleshoorterlog");
                logs.AddRange(GetLatestConnectionResults());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting latest connection results in Troubleshoorterlog");
                logs.AddRange(GetAccountInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Account info in Troubleshoorterlog");
                logs.AddRange(GetAccountModes());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Account modes in Troubleshoorterlog");
                logs.AddRange(GetSystemInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting System info in Troubleshoorterlog");
                logs.AddRange(GetRegistryEntriesInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting RegistryEntries info in Troubleshoorterlog");
                logs.AddRange(GetTypeLibEntriesInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting TypeLibEntries info in Troubleshoorterlog");
                logs.AddRange(GetAddInsInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Addins info in Troubleshoorterlog");
                logs.AddRange(GetConfigurationInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Configuration info in Troubleshoorterlog");
                logs.AddRange(GetRegistryInfo());
                MelvimexCore.Get<ILogger>().LogMessage("Ready getting Registry info in Troubleshoorterlog");
            }
            catch (Exception e)
            {
                MelvimexCore.Get<ILogger>().LogException(e);
            }
            return logs;
        }

        /// <summary>
        /// Returns at once. The checks run on the task scheduler's thread, and callers learn they
        /// are done by watching Checking turn false.
        /// </summary>
        public void HandleChecks()
        {
            MelvimexCore.Get<ITaskScheduler>().RunAndForget(() =>
            {
                try
                {
                    Checking = true;
                    // Internet checks run before diagnostic checks, so an exception thrown by
                    // HandleInternetChecks also skips HandleDiagnosticChecks; the exception is
                    // logged in the catch.
                    HandleInternetChecks();
                    HandleDiagnosticChecks();
                }
                catch (Exception e)
                {
                    MelvimexCore.Get<ILogger>().LogException(e);
                }
                finally
                {
                    Checking = false;
                }
            });
        }



        /// <summary>
        /// Reads the add-in LoadBehavior values and the process's handle and memory figures, plus
        /// the Windows handle quota settings, and stores them for GetSystemInfo and
        /// GetRegistryEntriesInfo.
        /// </summary>
        public void HandleDiagnosticChecks()
        {
            GetRegistryValuesForUser();
            RegistryValues.TryGetValue("HKCU LoadBehavior", out string hkcuLoadBehavior);
            RegistryValues.TryGetValue("HKLM LoadBehavior", out string hklmLoadBehavior);
            // When a value is missing or not numeric, TryParse fails and leaves the int at 0
            // (UnloadedNoAutoLoad). A 0 never matches the accepted values below, so an unreadable
            // hive cannot make the result good.
            var isHKCUReadable = int.TryParse(hkcuLoadBehavior, out int iHkcuLoadBehavior);
            var isHKLMReadable = int.TryParse(hklmLoadBehavior, out int iHklmLoadBehavior);
            // Good when either hive holds 1 or 3, the loaded states. For example, HKCU "3" and
            // HKLM missing gives readable true and 3 == LoadedAutoLoad, so the result is true.
            // HKCU "2" and HKLM "9" gives false.
            LoadBehaviorIsGood = (isHKCUReadable || isHKLMReadable) && (iHkcuLoadBehavior == (int)LoadBehavior.LoadedNoAutoLoad || iHklmLoadBehavior == (int)LoadBehavior.LoadedNoAutoLoad
                    || iHkcuLoadBehavior == (int)LoadBehavior.LoadedAutoLoad || iHklmLoadBehavior == (int)LoadBehavior.LoadedAutoLoad);

            // The using disposes the Process object; only its handle and counters are read while
            // it is open.
            using (Process thisProc = Process.GetCurrentProcess())
            {
                // For GetGuiResources, flag 0 asks for the count of GDI objects and flag 1 for the
                // count of USER objects held by the process.
                GdiHandles = GetGuiResources(thisProc.Handle, 0);
                UserHandles = GetGuiResources(thisProc.Handle, 1);
                // Cleared before appending, so each run replaces the previous counters rather than
                // adding to them.
                ProcessLog = string.Empty;
                ProcessLog += $"HandleCount: {thisProc.HandleCount}\r\n";
                ProcessLog += $"NonpagedSystemMemorySize64: {thisProc.NonpagedSystemMemorySize64}\r\n";
                ProcessLog += $"PagedMemorySize64: {thisProc.PagedMemorySize64}\r\n";
                ProcessLog += $"PagedSystemMemorySize64: {thisProc.PagedSystemMemorySize64}\r\n";
                ProcessLog += $"PeakPagedMemorySize64: {thisProc.PeakPagedMemorySize64}\r\n";
                ProcessLog += $"PeakVirtualMemorySize64: {thisProc.PeakVirtualMemorySize64}\r\n";
                ProcessLog += $"PeakWorkingSet64: {thisProc.PeakWorkingSet64}\r\n";
                ProcessLog += $"PrivateMemorySize64: {thisProc.PrivateMemorySize64}\r\n";
                ProcessLog += $"VirtualMemorySize64: {thisProc.VirtualMemorySize64}\r\n";
            }

            // Registry.GetValue returns null when the key is missing and the given default when
            // only the value is missing. The "as string ?? string.Empty" turns both cases, and
            // non-string data, into an empty string.
            WindowsSettings = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager\SubSystems",
                "windows", "") as string ?? string.Empty;
            // A registry DWORD comes back as a boxed int; any other type, or null, becomes 0
            // through "as int? ?? 0".
            WindowsGDISettings = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows",
                "GDIProcessHandleQuota", 0) as int? ?? 0;
            WindowsUserSettings = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Windows",
                "USERProcessHandleQuota", 0) as int? ?? 0;
        }

        /// <summary>
        /// Asks the Windows network list manager, through late-bound COM, for the connectivity
        /// flags. It sets WindowsReportsConnection and builds readable statements for
        /// GetInternetInfo.
        /// </summary>
        private void CheckNetworkListConnectivity()
        {
            // Failure to resolve the COM type, create it or call it lands in the catch below.
            try
            {
                // Retrieve the interface type using the CLSID
                Type type = Type.GetTypeFromCLSID(new Guid("DCB00C01-570F-4A9B-8D69-199FDBA5723B"));

                // Create an instance of the INetworkListManager interface
                dynamic networkManager = Activator.CreateInstance(type);

                // Retrieve the connectivity state
                ConnectivityStates connectivity = (ConnectivityStates)networkManager.GetConnectivity();

                // Check if there is any connectivity
                if (connectivity == 0)
                {
                    // A state of 0 means no flag is set. The method returns early here, after
                    // WindowsReportsConnection is set to false.
                    WindowsReportsConnection = false;
                    // A single statement replaces any earlier list, so the log shows only this
                    // line for the no-connectivity case.
                    NetworkConnectivityStatements = new List<string>{"All networks disconnected"};
                    return;
                }

                // Only the internet-level flags count as a Windows-reported connection; subnet or
                // local-network connectivity alone leaves this false.
                WindowsReportsConnection = connectivity.HasFlag(ConnectivityStates.IPv4Internet) || connectivity.HasFlag(ConnectivityStates.IPv6Internet);
                // Statements follow a fixed order: the no-traffic warnings, then IPv4 subnet,
                // local network and internet, then the same for IPv6. Exactly one internet line,
                // positive or negative, is added per protocol.
                var statements = new List<string>();
                // Check IPv4 connectivity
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

                // Check IPv6 connectivity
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
            catch (Exception e)
            {
                // Only the statements change here; WindowsReportsConnection keeps whatever value
                // it had before this run.
                NetworkConnectivityStatements = new List<string> { "Determining network state failed: " + e.Message };
            }

        }

        /// <summary>
        /// The order matters: the three summary flags at the end read properties that the preceding
        /// calls set. PingSSLInternetCheck catches only WebException, so any other exception from
        /// it stops the remaining checks and reaches the catch in HandleChecks.
        /// </summary>
        public void HandleInternetChecks()
        {
            PingSSLInternetCheck();
            CheckApiAccess();
            ProxyCheck();
            CheckCertificate();
            CheckTypeLibs();
            CheckNetworkListConnectivity();
            SetLatestConnectionResults();

            // Any single failed check marks connection errors. For example, the API answers OK but
            // the certificate is invalid: HasConnectionErrors is true while
            // HasMajorConnectionErrors stays false.
            HasConnectionErrors =
                !WindowsReportsConnection ||
                !SSLConnectionTestSuccessful ||
                !CanAccessMelvimexApi ||
                !CertificateIsValid;
            HasMajorConnectionErrors = !CanAccessMelvimexApi;
            // Needs both the operating system's view and a working HTTPS request; a proxy result
            // or API failure does not affect it.
            IsConnectedToInternet = WindowsReportsConnection && SSLConnectionTestSuccessful;
        }

        private void SetLatestConnectionResults()
        {
            LatestConnectionResults = GetLatestConnectionResults();
        }

        /// <summary>
        /// Turns each tracked host's last success, non-success and error times into log lines, with
        /// the newest event first and the older ones indented beneath it.
        /// </summary>
        private List<string> GetLatestConnectionResults()
        {
            // The three labelled timestamps are gathered for each host; the stages that follow
            // filter, sort and flatten them.
            var results = StatusTracker.HostStatuses
                .Select(entry =>
                {
                    List<(string, DateTimeOffset?)> timestamps = new List<(string, DateTimeOffset?)>();
                    timestamps.Add(("success", entry.Value.LastSuccess));
                    timestamps.Add(("normal non-success response", entry.Value.LastFailure));
                    timestamps.Add(("error", entry.Value.LastError));
                    return (entry, timestamps);
                }).Select(entry =>
                {
                    // Unset timestamps are dropped, and the rest are converted to local time and
                    // ordered newest first.
                    var sortedTimestamps = entry.timestamps
                        .Where(t => t.Item2 != null)
                        .Select(t => (t.Item1, t.Item2.Value.ToLocalTime().DateTime))
                        .OrderByDescending(t => t.DateTime);
                    return (entry, sortedTimestamps);
                }).Select(entry =>
                {
                    // When a host has no timestamps at all, FirstOrDefault gives the default
                    // tuple. The host's line then shows an empty status and DateTime's minimum
                    // value.
                    var lastStatus = entry.sortedTimestamps.FirstOrDefault();
                    return (entry, lastStatus);
                }).Select(entry =>
                {
                    // Flattens the nested tuples to (host, latest label, latest time, older
                    // events). Skip(1) drops the event already shown on the host's own line.
                    return (entry.entry.entry.Key, entry.lastStatus.Item1, entry.lastStatus.Item2, entry.entry.sortedTimestamps.Skip(1).ToList());
                });

            List<string> logs = new List<string>();
            logs.Add("------------------Last API results------------------");
            foreach (var (hostname, status, time, keepStatuses) in results)
            {
                logs.Add($"{hostname}: {status} at {time}");
                // Indents the older events by the host name's length plus two spaces, so they line
                // up after "host: ". For example, host "api" with a success at 10:00 and an error
                // at 09:00 gives "api: success at 10:00" followed by five spaces and "error at
                // 09:00".
                string blanks = new string(' ', hostname.Length);
                logs.AddRange(keepStatuses.Select(t => $"{blanks}  {t.Item1} at {t.Item2}"));
                // An empty line separates consecutive hosts.
                logs.Add("");
            }
            return logs;
        }

        /// <summary>
        /// Collects the date, host application and runtime versions and the plugin versions; none
        /// of these depend on HandleChecks having run.
        /// </summary>
        private List<string> GetGeneralInfo()
        {
            var date = DateTime.Now.ToString();
            var outlookVersion = SystemConfigurationManager.Instance.Get().AddinHostVersion;
            var clrVersion = Environment.Version.ToString(4);
            var version = SystemConfigurationManager.Instance.Get().AssemblySemanticVersion;
            var informationalVersion = SystemConfigurationManager.Instance.Get().AssemblyInformationalVersion;

            List<string> logText = new List<string>();
            logText.Add("------------------General info------------------");
            logText.Add("Date: " + date);
            logText.Add("Outlook version: " + SystemConfigurationManager.Instance.Get().OutlookVersionYearString + " (" + outlookVersion + ")");
            logText.Add(".Net CLR version: " + clrVersion);
            // The framework version values are read straight from the registry; when missing, the
            // ?. yields null, and concatenation prints just the label.
            logText.Add(".Net Full version: " + Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full",
                "Version", null)?.ToString());
            logText.Add(".Net Release version: " + Registry.GetValue(
                "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full",
                "Release", null)?.ToString());
            logText.Add("Plugin version: " + version);
            logText.Add("Plugin informational version: " + informationalVersion);
            // Each section ends with a "\r\n" entry, which acts as a blank separator between
            // sections in the joined log.
            logText.Add("\r\n");

            return logText;
        }

        /// <summary>
        /// Reports the flags left by the last HandleInternetChecks. Before any run they are all
        /// false, so every check reads "Failed" and the proxy line reads "Is not using a proxy".
        /// </summary>
        private List<string> GetInternetInfo()
        {
            var windowsInternet = WindowsReportsConnection ? "Ok" : "Failed";
            var proxy = IsUsingProxy ? "Is using a Proxy" : "Is not using a proxy";
            var sslTest = SSLConnectionTestSuccessful ? "Ok" : "Failed";
            var apiAccess = CanAccessMelvimexApi ? "Ok" : "Failed";
            var certificate = CertificateIsValid ? "Ok" : "Failed";

            List<string> logText = new List<string>();
            logText.Add("------------------Internet checks------------------");
            // Null before CheckNetworkListConnectivity has run, hence the empty fallback.
            logText.AddRange(NetworkConnectivityStatements ?? Enumerable.Empty<string>());
            logText.AddRange(new List<string>() { "Windows internet check: " + windowsInternet,
                "Proxy check: " + proxy,
                "HTTPS check: " + sslTest,
                "Melvimex API check: " + apiAccess,
                "Melvimex security certificate: " + certificate,
                "\r\n"
            });
            return logText;
        }


        private List<string> GetAccountInfo()
        {
            // Outlook accounts counts every account. Melvimex accounts counts only valid ones.
            // Signed in counts an account whose own login, or its delegate's login, is active.
            IEnumerable<IAccount> accounts = MelvimexCore.Get<AccountRepository>().GetAll();

            IEnumerable<Melvimex.Mail.EmailAddress> outlookToAddresses = accounts.Select(a => a.EmailAddress);
            IEnumerable<Melvimex.Mail.EmailAddress> melvimexToAddresses = accounts.Where(a => a.IsValidAccount).Select(a => a.EmailAddress);
            IEnumerable<Melvimex.Mail.EmailAddress> melvimexSignedInAccounts = accounts
                .Where(a => a.IsLoggedIn || (a.HasDelegate && a.Delegate.IsLoggedIn))
                .Select(a => a.EmailAddress);

            // Each Count enumerates the account sequence again, applying its filter on each pass.
            int numberOfOutlookAccounts = outlookToAddresses.Count();
            int numberOfMelvimexAccounts = melvimexToAddresses.Count();
            int numberOfMelvimexSignedInAccounts = melvimexSignedInAccounts.Count();

            return new List<string>
            {
                "------------------Account checks------------------",
                "# Melvimex accounts: " + numberOfMelvimexAccounts,
                "# Melvimex signed in accounts: " + numberOfMelvimexSignedInAccounts,
                "# Outlook accounts: " + numberOfOutlookAccounts,
                "\r\n"
            };
        }

        /// <summary>
        /// Shows the values stored by HandleDiagnosticChecks: zeros, empty strings and a null
        /// ProcessLog entry appear if it has not run.
        /// </summary>
        private List<string> GetSystemInfo()
        {
            List<string> logText = new List<string>();
            logText.Add("------------------System checks------------------");
            logText.Add("# GDI objects: " + GdiHandles);
            logText.Add("# User objectss: " + UserHandles);
            logText.Add("Windows GDI quotum: " + WindowsGDISettings);
            logText.Add("Windows User quotum: " + WindowsUserSettings);
            logText.Add("Windows settings: " + WindowsSettings);
            // ProcessLog is a single multi-line string, so it goes into the list as one entry.
            logText.Add(ProcessLog);
            logText.Add("\r\n");
            return logText;
        }

        /// <summary>
        /// Lists the entries of RegistryValues in the dictionary's enumeration order. The section
        /// is empty before HandleDiagnosticChecks, and a null value prints as "key: ".
        /// </summary>
        private List<string> GetRegistryEntriesInfo()
        {
            List<string> logText = new List<string>();
            logText.Add("------------------Registry entries------------------");
            foreach (var kvp in RegistryValues)
            {
                logText.Add(kvp.Key + ": " + kvp.Value);
            }
            logText.Add("\r\n");
            return logText;
        }

        /// <summary>
        /// TypeLibErrors is null until CheckTypeLibs runs, in which case a null entry is added
        /// under the heading.
        /// </summary>
        private List<string> GetTypeLibEntriesInfo()
        {
            List<string> logText = new List<string>();
            logText.Add("------------------TypeLib entries------------------");
            logText.Add(TypeLibErrors);
            logText.Add("\r\n");
            return logText;
        }

        /// <summary>
        /// The add-in list is walked twice, so each add-in appears under exactly one heading:
        /// connected first, then inactive or disabled.
        /// </summary>
        private List<string> GetAddInsInfo()
        {
            var addins = _melvimexPluginCaller.GetListOfOutLookAddins();

            List<string> logText = new List<string>();
            logText.Add("------------------Add-ins------------------");
            logText.Add("***Connected***");
            foreach (var addin in addins.Where(a => a.IsConnected))
            {
                logText.Add(addin.AddInName.ToString());
            }
            logText.Add("***Inactive or disabled***");
            foreach (var addin in addins.Where(a => !a.IsConnected))
            {
                logText.Add(addin.AddInName.ToString());
            }
            logText.Add("\r\n");
            return logText;
        }

        /// <summary>
        /// Uses reflection over the properties of ISystemConfigurationInSettings to list each
        /// configured setting with its display name and current value.
        /// </summary>
        private List<string> GetConfigurationInfo()
        {
            var systemConfig = SystemConfigurationFacade.CurrentValue;
            var settings = new List<Setting>();

            List<string> logText = new List<string>();
            logText.Add("------------------ZOFP settings------------------");

            // GetProperties on an interface type returns only the properties that interface itself
            // declares, not those of interfaces it extends.
            typeof(ISystemConfigurationInSettings)
            .GetProperties().Map(p =>
            {
                try
                {
                    // The display name is looked up under "SystemConfiguration." plus the property
                    // name; a null value is printed as "NO VALUE". For example, a property Foo
                    // with value 5 becomes the name for "SystemConfiguration.Foo" and "5".
                    settings.Add(new Setting() { Name = _melvimexResourceProvider.GetString($"SystemConfiguration.{p.Name}"), Value = p.GetValue(systemConfig) != null ? p.GetValue(systemConfig).ToString() : "NO VALUE" });
                }
                catch (Exception e)
                {
                    // Error messages go straight into logText while settings are buffered. As a
                    // result, failures appear just after the heading, before all the successful
                    // settings.
                    logText.Add(e.Message);
                }

            });

            foreach (var setting in settings)
            {
                logText.Add(setting.Name + ": " + setting.Value);
            }
            logText.Add("\r\n");

            return logText;
        }

        /// <summary>
        /// Reads the plugin's own settings and the Office add-in and resiliency entries for
        /// versions 15.0 and 16.0. A missing key or value prints only its label, since GetValue
        /// yields null.
        /// </summary>
        private List<string> GetRegistryInfo()
        {
            try
            {
                return new List<string>
                {
                    "------------------Registry values------------------",
                    $@"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings: ",
                    "DoNotShowTutorials: " + Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", @"DoNotShowTutorials", null)?.ToString(),
                    "ShortRefreshTokenTTLHours: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", @"ShortRefreshTokenTTLHours", null)?.ToString(),
                    "AutoEnableSsoAccounts: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", @"AutoEnableSsoAccounts", null)?.ToString(),
                    "TryAutoReloginSso: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\SOFTWARE\Melvimex\OfficePlugin\Settings", @"TryAutoReloginSso", null)?.ToString(),
                    $@"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Addins\MelvimexOfficePlugin.AddinModule: ",
                    "LoadBehavior: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\Software\Microsoft\Office\Outlook\Addins\MelvimexOfficePlugin.AddinModule",
                        "LoadBehavior", null)?.ToString(),

                    "-----Outlook2013-----",
                    $@"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\15.0\outlook\resiliency\AddinList: ",
                    "MelvimexOfficePlugin.AddinModule: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\15.0\outlook\resiliency\AddinList",
                        $"MelvimexOfficePlugin.AddinModule", null)?.ToString(),
                    $@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\15.0\Outlook\Resiliency\DoNotDisableAddinList: ",
                    "MelvimexOfficePlugin.AddinModule: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Office\15.0\Outlook\Resiliency\DoNotDisableAddinList",
                        $"MelvimexOfficePlugin.AddinModule", null)?.ToString(),

                    "-----Outlook2016 & 1019-----",
                    $@"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\16.0\outlook\resiliency\AddinList: ",
                    "MelvimexOfficePlugin.AddinModule: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\Software\Policies\Microsoft\office\16.0\outlook\resiliency\AddinList",
                        $"MelvimexOfficePlugin.AddinModule", null)?.ToString(),
                    $@"HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Outlook\Resiliency\DoNotDisableAddinList: ",
                    "MelvimexOfficePlugin.AddinModule: " + Registry.GetValue(
                        @"HKEY_CURRENT_USER\Software\Microsoft\Office\16.0\Outlook\Resiliency\DoNotDisableAddinList",
                        $"MelvimexOfficePlugin.AddinModule", null)?.ToString()
                };
            }
            catch (Exception e)
            {
                // Any exception while building the list, such as a registry access error, replaces
                // the whole section with the heading and the error message.
                return new List<string>
                {
                    "------------------Registry values------------------",
                    "Error occurred while reading registry values: " + e.Message,
                };
            }
        }

        /// <summary>
        /// Sets CanAccessMelvimexApi from the version endpoint response. If the request throws, the
        /// flag is set to false.
        /// </summary>
        private void CheckApiAccess()
        {
            try
            {
                // The "as" cast gives null if the factory returns another client type. The call
                // below then throws, and the general catch sets the flag to false.
                Communication.Api.ApiClient client = _melvimexApiClientFactory.Create() as Communication.Api.ApiClient;
                // The call runs on a thread-pool task and the caller blocks until it finishes, so
                // this method stays synchronous like the other checks.
                GetResponse response = Task.Run(() => client.Version.Get()).GetAwaiter().GetResult();
                CanAccessMelvimexApi = response.HasOKContent();
            }
            catch (HttpRequestException webReq)
            {
                CanAccessMelvimexApi = false;
                // A network-level failure is expected when offline, so it is logged only at trace
                // level. Other HTTP request errors are logged normally.
                if (webReq.InnerException is WebException)
                {
                    MelvimexCore.Get<ILogger>().LogException(webReq, ELogLevel.Trace);
                }
                else
                {
                    MelvimexCore.Get<ILogger>().LogException(webReq);
                }
            }
            catch (Exception e)
            {
                CanAccessMelvimexApi = false;
                MelvimexCore.Get<ILogger>().LogException(e);
            }
        }

        private void CheckCertificate()
        {
            // Copies the certificate state into the notifying property so the view and
            // GetInternetInfo can read it.
            CertificateIsValid = CertificateSelector.IsCertificateValid;
        }

        /// <summary>
        /// Resolves an interface GUID to its type library and returns the library's id, required
        /// version, description, available version subkeys and registry path. Returns null when
        /// either lookup fails.
        /// </summary>
        private TypeLibVersionHolder CheckIterfaceTypeLib(string interfaceGuid)
        {
            var typeLib = GetInterfaceTypeLib(interfaceGuid);

            if (typeLib != null)
            {
                var typeLibId = typeLib.Item1;
                // Both the native and the WOW6432Node view of HKEY_CLASSES_ROOT are tried, in that
                // order.
                var typeLibBase = new List<string>() { $"HKEY_CLASSES_ROOT\\TypeLib\\{typeLibId}",
                $"HKEY_CLASSES_ROOT\\WOW6432Node\\TypeLib\\{typeLibId}"};
                // The first path that exists and has at least one version subkey is chosen; a key
                // without subkeys counts as not found.
                var typeLibPath = typeLibBase.FirstOrDefault(k =>
                {
                    using (RegistryKey key = OpenKey(k))
                    {
                        return key != null && key.GetSubKeyNames().Length > 0;
                    }
                });

                if (typeLibPath != null)
                {
                    using (var key = OpenKey(typeLibPath))
                    {
                        if (key != null)
                        {
                            // Each subkey name under the type library key is taken as one
                            // available version string.
                            var availableVersions = key.GetSubKeyNames().ToList();
                            return new TypeLibVersionHolder(typeLib.Item1, typeLib.Item2, typeLib.Item3, availableVersions, typeLibPath);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds TypeLibErrors from the libraries of the two listed interfaces: a status prefix
        /// followed by each library's required and found versions.
        /// </summary>
        private void CheckTypeLibs()
        {
            var interfaces = new List<string>
            {
                "000C03A7-0000-0000-C000-000000000046", //Outlook
                "00063034-0000-0000-C000-000000000046"  //Word
            };

            // Interfaces whose type library cannot be resolved are silently dropped; if both drop,
            // the text is just "ERROR! ".
            var typeLibsFound = interfaces.Select(CheckIterfaceTypeLib).Where(x => x != null).ToList();

            string statePrefix = DetermineWhetherTypeLibHasError(typeLibsFound);

            // For example, one library requiring "9.6" with subkeys "9.5" and "9.6" gives "OK!
            // Required version: 9.6. Found versions: 9.5, 9.6"; further libraries are joined with
            // "; ".
            string body = statePrefix + string.Join("; ", typeLibsFound.Select(d => $"Required version: {d.RequiredVersion}. Found versions: {string.Join(", ", d.AvailableVersions)}"));
            TypeLibErrors = body;
        }

        /// <summary>
        /// Finds the interface's registry key and returns a tuple of (type library id, type library
        /// version, interface description) from its TypeLib subkey and its default value. Returns
        /// null when no view has that subkey.
        /// </summary>
        private Tuple<string, string, string> GetInterfaceTypeLib(string interfaceGuid)
        {
            // The tripled braces in the interpolated string produce literal braces around the
            // GUID, giving the registry's "{GUID}" key form.
            var interfaceBase = new List<string>() {$"HKEY_CLASSES_ROOT\\Interface\\{{{interfaceGuid}}}",
                        $"HKEY_CLASSES_ROOT\\WOW6432Node\\Interface\\{{{interfaceGuid}}}"};
            var path = interfaceBase.FirstOrDefault(k =>
            {
                using (RegistryKey key = OpenKey(k))
                {
                    // Only a key that has a TypeLib subkey is accepted, which guarantees the
                    // OpenSubKey below finds it.
                    return key != null && key.GetSubKeyNames().Contains("TypeLib");
                }
            });

            if (path != null)
            {
                using (var key = OpenKey(path))
                {
                    if (key != null)
                    {
                        // GetValue(null) reads the key's default value, which holds the
                        // description; the TypeLib subkey's default value holds the library id.
                        var description = key.GetValue(null) as string;

                        using (var typelibKey = key.OpenSubKey("TypeLib"))
                        {
                            var typelibId = typelibKey.GetValue(null) as string;
                            var typelibVersion = typelibKey.GetValue("Version") as string;
                            return Tuple.Create(typelibId, typelibVersion, description);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the add-in's LoadBehavior from the same subkey path under both HKEY_CURRENT_USER
        /// and HKEY_LOCAL_MACHINE. The values are stored as strings for HandleDiagnosticChecks.
        /// </summary>
        private void GetRegistryValuesForUser()
        {
            RegistryKey hkcuLoadBehavior = Registry.CurrentUser.OpenSubKey(
                @"SOFTWARE\Microsoft\Office\Outlook\Addins\MelvimexOfficePlugin.AddinModule");
            // When the key or the value does not exist, the stored value is null.
            string hkcuLoadBehaviorValue = hkcuLoadBehavior?.GetValue("LoadBehavior")?.ToString();
            RegistryValues.TryAdd("HKCU LoadBehavior", hkcuLoadBehaviorValue);

            RegistryKey hklmLoadBehavior = Registry.LocalMachine.OpenSubKey(
                @"SOFTWARE\Microsoft\Office\Outlook\Addins\MelvimexOfficePlugin.AddinModule");
            string hklmLoadBehaviorValue = hklmLoadBehavior?.GetValue("LoadBehavior")?.ToString();
            RegistryValues.TryAdd("HKLM LoadBehavior", hklmLoadBehaviorValue);
        }

        /// <summary>
        /// Maps either the full hive name or its short form to the matching root key. Matching is
        /// case-sensitive, so "hkcu" or any unknown name returns null.
        /// </summary>
        private RegistryKey GetRoot(string root)
        {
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
            }

            return null;
        }

        /// <summary>
        /// LoadBehavior values as stored for the add-in in the registry. HandleDiagnosticChecks
        /// accepts only LoadedNoAutoLoad (1) and LoadedAutoLoad (3).
        /// </summary>
        enum LoadBehavior
        {
            UnloadedNoAutoLoad = 0,
            LoadedNoAutoLoad = 1,
            UnloadedAutoLoad = 2,
            LoadedAutoLoad = 3,
            UnloadedOnDemand = 8,
            LoadedOnDemand = 9,
            LoadedOneTimeThenOnDemand = 16
        }

        /// <summary>
        /// Opens a registry key from a full path string. The first backslash-separated segment must
        /// be a hive name known to GetRoot; the rest is opened as a subkey. Returns null when the
        /// subkey does not exist.
        /// </summary>
        private RegistryKey OpenKey(string regEntry)
        {
            // For example, "HKEY_CLASSES_ROOT\TypeLib\{id}" splits into the root
            // "HKEY_CLASSES_ROOT" and the inner path "TypeLib\{id}".
            string[] segs = regEntry.Split('\\');
            string root = segs.FirstOrDefault();
            RegistryKey key;

            // A path with no backslash is just a hive name, so the root key itself is returned.
            if (segs.Length > 1)
            {
                //construct the inner part
                string innerKey = string.Join("\\", regEntry.Split('\\').Skip(1));
                using (RegistryKey rootKey = GetRoot(root))
                {
                    //open up the inner key
                    key = rootKey.OpenSubKey(innerKey);
                }
            }
            else
                return GetRoot(root);

            return key;
        }

        /// <summary>
        /// Sets SSLConnectionTestSuccessful by opening an HTTPS stream to the configured address.
        /// Opening it is enough: no content is read, and the stream is closed immediately.
        /// </summary>
        private void PingSSLInternetCheck()
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    using (webClient.OpenRead("https://app.securemail.example/api/version"))
                    {
                        SSLConnectionTestSuccessful = true;
                    }
                }
            }
            catch (WebException e)
            {
                SSLConnectionTestSuccessful = false;
                MelvimexCore.Get<ILogger>().LogException(e);
            }
        }

        /// <summary>
        /// Sets IsUsingProxy when the system proxy would route requests to the configured API
        /// address through a different URI. Any exception is swallowed and leaves the flag as it
        /// was.
        /// </summary>
        private void ProxyCheck()
        {
            try
            {
                IWebProxy systemProxy = WebRequest.GetSystemWebProxy();
                var apiUri = new Uri(SystemConfigurationFacade.CurrentValue.MelvimexApi);
                // GetProxy returns the destination URI itself when the request bypasses the proxy,
                // so a differing URI means a proxy is in use.
                var proxyUri = systemProxy.GetProxy(apiUri);
                if (apiUri != proxyUri)
                {
                    IsUsingProxy = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// True only when both strings parse as Version and are equal; a string that does not
        /// parse, such as null, gives false.
        /// </summary>
        private bool RequiredVersionIsFoundVersion(string requiredVersion, string maxFoundVersion)
        {
            return Version.TryParse(requiredVersion, out Version required)
                && Version.TryParse(maxFoundVersion, out Version found)
                && required == found;
        }

        /// <summary>
        /// Lists one "address:mode" line per mailbox address returned by the account utilities, in
        /// their order.
        /// </summary>
        private static IEnumerable<string> GetAccountModes()
        {
            List<string> logText = new List<string>();
            logText.Add("------------------Account modes------------------");
            foreach (string mailboxAddress in MelvimexCore.Get<IAccountUtilsFacade>().GetMailboxAddresses())
            {
                // string.Join on the object array calls ToString on each part. For example, an
                // address and a mode named Normal print as "address:Normal".
                logText.Add(string.Join(":", new object[] { mailboxAddress, MelvimexCore.Get<IEmailAddressUtilsFacade>().GetAccountMode(mailboxAddress) }));
            }
            logText.Add("\r\n");
            return logText;
        }

        /// <summary>
        /// Holds one setting's display name and printed value while GetConfigurationInfo collects
        /// them.
        /// </summary>
        private class Setting
        {
            public string Name { get; set; }
            public string Value { get; set; }
        }
    }
}
