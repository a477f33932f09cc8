/*
 * Coordinates plugin startup and background housekeeping. Start resolves the shared instance and
 * runs the configuration check and the test-info check at once. It then schedules the
 * shutdown-flag check, version recording and the process scan to run after five seconds. The
 * constructor starts a timer that, while the application is active, compacts and collects the heap
 * and periodically checks memory use. Close disposes that timer and sets the closed flag that
 * makes later collection calls return early. The model-change event only relays a message and its
 * arguments to subscribers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Options;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Configuration;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;
using Melvimex.Common.Utils;
using Process = System.Diagnostics.Process;
using PropertyChangedEventArgs = Melvimex.Common.Model.PropertyChangedEventArgs;
using Task = System.Threading.Tasks.Task;

namespace Melvimex.Internal
{
    /// <summary>
    /// Main class for Melvimex
    /// </summary>
    public class MelvimexMain : MelvimexObjects
    {
        /// <summary>
        /// Static but assigned by every constructor. Methods read CurrentValue on each use, so they
        /// see configuration changes made after startup.
        /// </summary>
        private static IOptionsMonitor<SystemConfiguration> _systemConfiguration;

        public bool IsTestVersion { get; private set; }

        public string TestVersionMessage { get; private set; }

        public event EventHandler<PropertyChangedEventArgs> MelvimexModelChangedEvent;

        private readonly object _gcLock = new object();
        /// <summary>
        /// Starts at construction time, so the first compaction cannot happen until a full
        /// GCCompactPeriod has passed.
        /// </summary>
        private DateTimeOffset _lastGCCalled = DateTimeOffset.Now;
        /// <summary>
        /// Counts CheckProcesses runs, which caps how many times the scan reschedules itself.
        /// </summary>
        private int _checkProcessCounter;
        private Timer _gcAndmTimer;
        /// <summary>
        /// Counts timer ticks only while the application is activated.
        /// </summary>
        private int _timerCounter;

        /// <summary>Initializes a new instance of the <see cref="MelvimexMain"/> class.</summary>
        public MelvimexMain()
        {
            // The first tick comes after one interval, and each callback runs on a thread-pool
            // thread.
            _gcAndmTimer = new Timer(StartGCandMonitoring, null, Common.Resources.CheckGCInterval, Common.Resources.CheckGCInterval);
            _systemConfiguration = MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>();
        }

        public static void Start()
        {
            var melvimex = MelvimexCore.Get<MelvimexMain>();
            melvimex.StartConfigCheck();
            // Must follow StartConfigCheck: that sets IsTestVersion from the API address, and this
            // check may then override it with a message from the remote information.
            melvimex.CheckTestInfo();
            melvimex.CheckProperShutdown();
            melvimex.CheckPluginVersion();

            try
            {
                // Sets a 30000 ms tooltip display time for all dependency objects.
                // OverrideMetadata throws if the type's metadata was already overridden, for
                // example on a second Start, and the empty catch ignores that.
                ToolTipService.ShowDurationProperty.OverrideMetadata(
                    typeof(DependencyObject), new FrameworkPropertyMetadata(30000));
            }
            catch { }

            TimerUtils.DelayedStart(TimeSpan.FromSeconds(5), () =>
            {
                melvimex.CheckProcesses();
            },
            MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
        }

        /// <summary>Closes this instance.</summary>
        public override async Task Close()
        {
            // Set before the timer is disposed so a tick already in progress skips collection.
            _closed = true;

            if (_gcAndmTimer != null)
            {
                _gcAndmTimer.Dispose();
                _gcAndmTimer = null;
            }

            await base.Close();
        }

        /// <summary>Gcs the compact and collect.</summary>
        public void GCCompactAndCollect()
        {
            if (_closed)
            {
                return;
            }

            lock (_gcLock)
            {
                // The check and the timestamp update share the lock, so two concurrent callers
                // within one period cannot both collect. The collection itself runs outside the
                // lock.
                if (DateTimeOffset.Now - _lastGCCalled < Common.Resources.GCCompactPeriod)
                {
                    return;
                }

                _lastGCCalled = DateTimeOffset.Now;
            }

            // CompactOnce resets after the next blocking full collection, so it has to be set
            // again before each compaction.
            System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
        }

        public void RaiseMelvimexModelChanged(IMelvimexMessageOutlookEmail message, PropertyChangedEventArgs changedArgs)
        {
            MelvimexModelChangedEvent?.Invoke(message, changedArgs);
        }

        private void StartConfigCheck()
        {
            var newPluginVersion = false;
            // FirstTime is read here before it is cleared below; otherwise the tutorial could
            // never be shown.
            if (_systemConfiguration.CurrentValue.FirstTime &&
               MelvimexCore.Get<IPluginCaller>().IsOnlineUpdateVersion())
            {
                newPluginVersion = true;
            }

            // Marks a test build when the API setting does not contain the fixed production
            // address and the test warning is enabled.
            IsTestVersion = _systemConfiguration.CurrentValue.MelvimexApi.IndexOf("https://app.vendor.example/api/", StringComparison.OrdinalIgnoreCase) < 0 &&
                _systemConfiguration.CurrentValue.ShowTestWarning;
            TestVersionMessage = "Test environment";

            if (_systemConfiguration.CurrentValue.FirstTime)
            {
                SystemConfigurationManager.Instance.Change(config => config.FirstTime = false);
                
            }

            if (newPluginVersion && !_systemConfiguration.CurrentValue.DoNotShowTutorials)
            {
                TimerUtils.DelayedStartSyncContext(Common.Resources.IntroductionWindowDelay, () =>
                {
                    MelvimexCore.Get<IUIController>().ShowTutorialWizard(true);
                },
                MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
            }
        }

        private void CheckProcesses()
        {
            // The post-increment lets the scan run at counter values 0 through 4, so it runs at
            // most five times, 30 seconds apart. Turning the option off stops it at the next run.
            if (!_systemConfiguration.CurrentValue.KillIExplorerProcess || _checkProcessCounter++ >= 5)
            {
                return;
            }

            Process[] processList = null;
            try
            {
                processList = Process.GetProcesses();
            }
            catch (Exception ex)
            {
                MelvimexCore.Get<ILogger>().LogException(ex);
            }

            if (processList == null)
            {
                // A failed process listing still counts as a run and is retried later.
                TimerUtils.DelayedStart(TimeSpan.FromSeconds(30), CheckProcesses, MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
                return;
            }


            foreach (var process in processList)
            {
                try
                {
                    if (process.ProcessName.IndexOf("iexplore", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        string cmd = GeneralUtils.GetCommandLine(process);

                        // Only processes named like iexplore whose command line contains both
                        // markers are killed; all others are left running.
                        if (cmd.Contains("SCODEF") && cmd.Contains("CREDAT"))
                        {
                            MelvimexCore.Get<ILogger>().LogMessage("iexplore being killed", ELogLevel.Error);
                            process.Kill();
                            MelvimexCore.Get<ILogger>().LogMessage("iexplore killed", ELogLevel.Warning);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MelvimexCore.Get<ILogger>().LogException(ex);
                }
                finally
                {
                    // Every Process returned by GetProcesses is disposed, whether or not it
                    // matched.
                    process.Dispose();
                }
            }

            //retry in 30 secs because iexplore can be restarted
            TimerUtils.DelayedStart(TimeSpan.FromSeconds(30), CheckProcesses, MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
        }

        private void CheckProperShutdown()
        {
            // Logs a warning when the flag read from stored configuration is false, then sets it
            // to false for the current session. The warning includes the names of connected
            // add-ins when they can be listed.
            TimerUtils.DelayedStart(TimeSpan.FromSeconds(5), () =>
            {
                if (!_systemConfiguration.CurrentValue.ProperShutdown)
                {
                    string addinNames = "";
                    try
                    {
                        addinNames = string.Join(", ", MelvimexCore.Get<IPluginCaller>().GetListOfOutLookAddins().Where(a => a.IsConnected).Select(a => a.AddInName).ToList());
                    }
                    catch { }

                    MelvimexCore.Get<ILogger>()?.LogMessage($"Last time Outlook did not shut down properly. {(string.IsNullOrWhiteSpace(addinNames) ? string.Empty : $"Addins: {addinNames}. ")}", ELogLevel.Warning);
                }

                SystemConfigurationManager.Instance.Change(config => config.ProperShutdown = false);
            }, MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
        }

        private void CheckPluginVersion()
        {
            TimerUtils.DelayedStart(TimeSpan.FromSeconds(5), () =>
            {
                SystemConfigurationManager.Instance.Change(config => config.AssemblySemanticVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
                SystemConfigurationManager.Instance.Change(config => config.AssemblyInformationalVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
            }, MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
        }

        private void CheckTestInfo()
        {
            var info = new MelvimexProductionInfo();

            // When the remote information marks the running version as a test version, its message
            // replaces the generic test text.
            if (info.HasInfo() && info.CurrentVersionIsTest())
            {
                var messages = info.GetMessagesForCurrentVersion();

                var langCode = ApplicationStateInstance.Instance.Value.Culture.TwoLetterISOLanguageName.ToLower();
                // The message is looked up by the UI culture's two-letter code, for example "nl"
                // for nl-NL. If that code is missing, the first message is used.
                var message = messages.ContainsKey(langCode) ? messages[langCode] : messages.First().Value;

                IsTestVersion = true;
                TestVersionMessage = message;
            }
        }

        private void StartGCandMonitoring(object state)
        {
            if (GeneralUtils.ApplicationIsActivated())
            {
                GCCompactAndCollect();

                // The counter reaches 6 on the sixth active tick, so memory is first checked on
                // the seventh active tick. After the reset and increment it is checked on every
                // sixth active tick after that.
                if (_timerCounter == 6)
                {
                    StartMemMonitoring();
                    _timerCounter = 0;
                }
                _timerCounter++;
            }
        }

        private void StartMemMonitoring()
        {
            using (var proc = Process.GetCurrentProcess())
            {
                var procMem = proc.WorkingSet64;
                var systemMem = GeneralUtils.GetMemoryStatus();

                if (systemMem != null)
                {
                    // The limit is the smallest of total physical memory, total virtual memory and
                    // total page file. Example: with a 4 GB minimum, a warning is logged once the
                    // working set exceeds about 2.64 GB.
                    var max = Math.Min(systemMem.ullTotalPhys, Math.Min(systemMem.ullTotalVirtual, systemMem.ullTotalPageFile));
                    if (procMem > max * 0.66)
                    {
                        MelvimexCore.Get<ILogger>()?.LogMessage($"Possible memory problem. used: {procMem} available: {max}", ELogLevel.Warning);
                    }
                }
            }
        }
    }
}
