/*
 * Runs the add-in's background housekeeping on top of the shared message registry. Start fetches
 * the single MelvimexMain instance from MelvimexCore and schedules config checks, test-build
 * detection, shutdown and version bookkeeping, remote-config polling and the iexplore sweep,
 * mostly on delayed timers. A periodic timer created in the constructor forces rate-limited
 * garbage collections and samples memory use. The HTTP throttler is built from the
 * InternalRateLimiter setting whenever InitializeThrottler is called or remote config for the
 * running version is found.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.Options;
using Melvimex.Accounts;
using Melvimex.Configuration;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal
{
  public class MelvimexMain : MelvimexObjects
  {
    public bool IsTestVersion { get; private set; }
    public string TestVersionMessage { get; private set; }

    public event EventHandler<PropertyChangedEventArgs> MelvimexModelChangedEvent;

    private static IOptionsMonitor<SystemConfiguration> _systemConfiguration;

    private readonly object _gcLock = new object();

    private readonly string _lastThrottleSetting = string.Empty;

    private DateTimeOffset _lastGCCalled = DateTimeOffset.Now;
    private int _checkProcessCounter = 0;

    private Timer _gcAndmTimer;
    private MelvimexHttpThrottle _throttler;
    private int _timerCounter;

    public MelvimexMain()
    {
      // Created in the constructor, so garbage collection and monitoring ticks begin as soon as
      // the object exists, each Resources.CheckGCInterval.
      _gcAndmTimer = new Timer(this.StartGCandMonitoring,  null, Resources.CheckGCInterval, Resources.CheckGCInterval);
      _systemConfiguration = MelvimexCore.Get<IOptionsMonitor<SystemConfiguration>>();
    }

    public static void Start()
    {
      MelvimexMain main = MelvimexCore.Get<MelvimexMain>();
      main.CheckRemoteConfig();
      main.StartConfigCheck();
      // Runs after StartConfigCheck so that a message from the production info replaces the
      // generic "Test environment" text set there.
      main.CheckTestInfo();
      main.CheckProperShutdown();
      main.CheckPluginVersion();

      try
      {
        // Sets the global tooltip show duration to 30000 ms; any exception from the metadata
        // override is ignored so startup continues.
        ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata((Object)30000));
      }
      catch { }

      TimerUtils.DelayedStart(TimeSpan.FromSeconds(5) /*Start in a few seconds, to prevent issue with load order of other components*/, () => {
        main.CheckProcesses();
      });
    }

    public async Task Close()
    {
      // Set before the base close so GCCompactAndCollect and AddMessage stop doing work while the
      // collections are torn down.
      _closed = true;
      if (_gcAndmTimer != null)
      {
        _gcAndmTimer.Dispose();
        _gcAndmTimer = null;
      }

      await base.Close();
    }

    public void GCCompactAndCollect()
    {
      if (_closed)
        return;

      // The lock makes the time check and the timestamp update one step, so at most one caller per
      // Resources.GCCompactPeriod proceeds; the collection itself runs outside the lock.
      lock (_gcLock)
      {
        if (DateTimeOffset.Now - _lastGCCalled < Resources.GCCompactPeriod)
          return;

        _lastGCCalled = DateTimeOffset.Now;
      }

      // CompactOnce applies to the next blocking full collection only, so the GC.Collect below
      // also compacts the large object heap once.
      GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
      GC.Collect();
    }

    public void RaiseMelvimexModelChanged(IMelvimexMessageOutlookEmail message, PropertyChangedEventArgs changedArgs)
    {
      // The message is passed as the event sender.
      MelvimexModelChangedEvent?.Invoke(message, changedArgs);
    }

    private void StartConfigCheck()
    {
      bool firstTime = false;

      // Computed before FirstTime is cleared below; reversing these steps would mean the tutorial
      // never shows.
      if (_systemConfiguration.CurrentValue.FirstTime && MelvimexCore.Get<IPluginCaller>().IsOnlineUpdateVersion())
        firstTime = true;

      // Test mode means the configured API address lacks the fixed service address and
      // ShowTestWarning is on.
      IsTestVersion = _systemConfiguration.CurrentValue.MelvimexApi.IndexOf(@"https://app.service.example/api/", StringComparison.OrdinalIgnoreCase) < 0 && _systemConfiguration.CurrentValue.ShowTestWarning;
      TestVersionMessage = "Test environment";

      if (_systemConfiguration.CurrentValue.FirstTime)
        SystemConfigurationManager.Instance.Change((config) => config.FirstTime = false);

      if (firstTime && !_systemConfiguration.CurrentValue.DoNotShowTutorials)
      {
        TimerUtils.DelayedStartSyncContext(Resources.IntroductionWindowDelay, () => {
          MelvimexCore.Get<IUIController>().ShowTutorialWizard(true);
        });
      }
    }

    private void CheckProcesses()
    {
      // The post-increment lets the sweep run while the counter is 0 to 4, so at most five passes
      // happen, 30 seconds apart; a disabled setting stops it at once.
      if (!_systemConfiguration.CurrentValue.KillIExplorerProcess || _checkProcessCounter++ >= 5)
        return;

      Process[] processes = null;
      try
      {
        processes = Process.GetProcesses();
      }
      catch (Exception ex)
      {
        MelvimexCore.Get<ILogger>().LogException(ex);
      }

      // A failed process listing still counts as a pass and is retried after 30 seconds.
      if (processes == null)
      {
        TimerUtils.DelayedStart(TimeSpan.FromSeconds(30), CheckProcesses);
        return;
      }

      foreach (Process p in processes)
      {
        try
        {
          if (p.ProcessName.IndexOf("iexplore", StringComparison.OrdinalIgnoreCase) >= 0)
          {
            string commandline = GeneralUtils.GetCommandLine(p);
            // Only iexplore processes whose command line holds both markers are killed; errors per
            // process are logged and the loop moves on.
            if (commandline.Contains("SCODEF") && commandline.Contains("CREDAT"))
            {
              MelvimexCore.Get<ILogger>().LogMessage("iexplore being killed");
              p.Kill();
              MelvimexCore.Get<ILogger>().LogMessage("iexplore killed", ELogLevel.Info);
            }
          }
        }
        catch (Exception ex)
        {
          MelvimexCore.Get<ILogger>().LogException(ex);
        }
        finally
        {
          // Every Process object from GetProcesses is disposed, whether it was killed or not.
          p.Dispose();
        }
      }

      TimerUtils.DelayedStart(TimeSpan.FromSeconds(30), CheckProcesses);
    }

    private void CheckProperShutdown()
    {
      TimerUtils.DelayedStart(TimeSpan.FromSeconds(5), () =>
      {
        if (!_systemConfiguration.CurrentValue.ProperShutdown)
        {
          string addinsString = "";
          try
          {
            // Only connected add-ins are named; any failure leaves the list empty and the log line
            // omits it.
            addinsString = string.Join(", ", MelvimexCore.Get<IPluginCaller>().GetListOfOutLookAddins().Where(a => a.IsConnected).Select(a => a.AddInName).ToList());
          }
          catch
          {
          }

          MelvimexCore.Get<ILogger>()?.LogMessage("Last time Outlook did not shut down properly. " + (string.IsNullOrWhiteSpace(addinsString) ? string.Empty : "Addins: " + addinsString + ". "), ELogLevel.Info);
        }

        // Cleared after checking, so the next start logs again unless the flag is set to true
        // before then.
        SystemConfigurationManager.Instance.Change((config) => config.ProperShutdown = false);
      });
    }

    private void CheckPluginVersion()
    {
      TimerUtils.DelayedStart(TimeSpan.FromSeconds(5), () =>
      {
        SystemConfigurationManager.Instance.Change((config) => config.AssemblySemanticVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(3));
        SystemConfigurationManager.Instance.Change((config) => config.AssemblyInformationalVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion);
      });
    }

    private void CheckRemoteConfig(TimeSpan? delay = null)
    {
      // The first run waits Resources.InitialKillDelay; each run then schedules itself again after
      // RecheckRemoteConfigPeriod.
      TimerUtils.DelayedStart(delay ?? Resources.InitialKillDelay, () =>
      {
        try
        {
          MelvimexConfigInfo info = new MelvimexConfigInfo();
          if (info.HasInfo())
          {
            string version = SystemConfigurationManager.Instance.Get().AssemblySemanticVersion;
            var config = info.GetConfigForVersion(version);
            if (config != null && config.Count > 0)
            {
              // for now only throtteling config is supported
              ResetThrottler();
            }
          }
        }
        catch { }

        // Outside the try, so polling continues even when reading remote config throws.
        CheckRemoteConfig(Resources.RecheckRemoteConfigPeriod);
      });
    }

    private void CheckTestInfo()
    {
      var info = new MelvimexProductionInfo();
      if (info.HasInfo() && info.CurrentVersionIsTest())
      {
        var messages = info.GetMessagesForCurrentVersion();

        // Use the current UI culture if available, otherwise the first message
        string twoLetters = ApplicationStateInstance.Instance.Value.Culture.TwoLetterISOLanguageName.ToLower();
        // Falls back to the first entry when the UI language has no message.
        string message = messages.ContainsKey(twoLetters) ? messages[twoLetters] : messages.First().Value;
        IsTestVersion = true;
        TestVersionMessage = message;
      }
    }

    public void InitializeThrottler(MelvimexHttpThrottle throttler)
    {
      _throttler = throttler;
      ResetThrottler();
    }

    private void ResetThrottler()
    {
      string currentSetting = _systemConfiguration.CurrentValue.InternalRateLimiter;
      // The throttler is rebuilt when the setting differs from the stored one or when the limiter
      // is disabled; when disabled it is only cleared.
      if (_lastThrottleSetting != currentSetting || _systemConfiguration.CurrentValue.DisableApiRateLimiter)
      {
        _throttler.Clear();

        if (!_systemConfiguration.CurrentValue.DisableApiRateLimiter)
        {
          try
          {
            // Entries are "pattern:count" separated by ";". For "api/upload:5;bad" the first
            // splits into ["api/upload", "5"], passes the regex and digit checks and adds a
            // throttle of 5; "bad" has no colon and is skipped, as is any entry with more than one
            // colon.
            currentSetting.Split(';')
              .Where(x => !string.IsNullOrWhiteSpace(x) && x.Contains(":"))
              .Select(x => x.Split(':'))
              .Where(x => x.Length == 2 && GeneralUtils.IsValidRegex(x[0]) && Regex.IsMatch(x[1].Trim(), @"[0-9]+"))
              .Map(x => _throttler.AddThrottle(new Regex(x[0]), int.Parse(x[1].Trim())));
          }
          catch (Exception ex)
          {
            MelvimexCore.Get<ILogger>().LogException(ex);
          }
        }
      }
    }

    private void StartGCandMonitoring(Object state)
    {
      // Inactive ticks neither collect nor advance the counter.
      if (!GeneralUtils.ApplicationIsActivated())
        return;

      GCCompactAndCollect();

      // The counter reaches 6 on the 7th active tick, resets, then is incremented to 1, so memory
      // is checked on tick 7, 13, 19 and so on.
      if (_timerCounter == 6)
      {
        StartMemMonitoring();
        _timerCounter = 0;
      }

      _timerCounter++;
    }

    private void StartMemMonitoring()
    {
      using (var process = Process.GetCurrentProcess())
      {
        long workingSet = process.WorkingSet64;
        var memStatus = GeneralUtils.GetMemoryStatus();
        if (memStatus != null)
        {
          // The smallest of physical, virtual and page-file totals is used; with 8 GB physical, a
          // larger virtual space and a 12 GB page file, maxMem is 8 GB and the warning fires above
          // about 5.28 GB.
          var maxMem = Math.Min(memStatus.ullTotalPhys, Math.Min(memStatus.ullTotalVirtual, memStatus.ullTotalPageFile));
          if (workingSet > (maxMem * 0.66))
            MelvimexCore.Get<ILogger>()?.LogMessage("Possible memory problem. used: " + workingSet + " available: " + maxMem, ELogLevel.Info);
        }
      }
    }
  }
}
