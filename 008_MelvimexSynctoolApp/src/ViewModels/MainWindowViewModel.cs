/*
 * Main window view model: it holds the status bar, progress flags, version state and the
 * window-level commands, and it reacts to events from the event aggregator. Progress events drive
 * the status text and flags, and end with an error dialog when a task fails. Version events can
 * raise a one-time dialog when the tool is inactive. Undo/redo events refresh command
 * availability, and unsaved-settings events refresh SettingsUnsaved. OnLoaded must run after
 * construction: it loads settings and help pages, hooks navigation of the MainContent region, and
 * replays the version check known at construction.
 */
using MahApps.Metro.Controls.Dialogs;
using Prism.Commands;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Help;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;
using Melvimex.Synctool.Worker.Target;

namespace Melvimex.Synctool.App.ViewModels
{
  public class MainWindowViewModel : BindableBase
  {
    private readonly ISettingsChangeTrackerService _changeTrackerService;
    private readonly IContainerExtension _containerExtension;
    private readonly IHelpPageService _helpPageService;
    private readonly IProgressService _progressService;
    private readonly IRegionManager _regionManager;
    private readonly ISyncSettingService _settingService;
    private readonly IWorkerService _workerService;

    private DelegateCommand _cancelProgressCommand;
    private DelegateCommand _showSettingsCommand;
    private DelegateCommand _saveAsCommand;
    private DelegateCommand _saveTemplateCommand;
    private DelegateCommand _saveCommand;
    private bool _settingsUnsaved;
    private SyncSettings _currentSetting;
    private DelegateCommand _gotoLastEventCommand;
    private bool _hasProgress;
    private bool _hasProgressError;
    private bool _hasProgressSuccess;
    private bool _hasProgressWarning;
    private double _progressValue;
    private DelegateCommand _redoCommand;
    private DelegateCommand _showHelpCommand;
    private bool _isSettingsView;
    /// <summary>
    /// Set once the user has answered the close prompt. The Shutdown call that follows raises
    /// closing again, and this flag lets that second close go through without a prompt.
    /// </summary>
    private bool _shutdown;
    private DelegateCommand _undoCommand;
    private DelegateCommand _updateCommand;
    private VersionCheckResult _versionCheck;
    /// <summary>
    /// Keeps the inactive-version dialog to one showing for the life of this view model.
    /// </summary>
    private bool _versionErrorShown;

    public MainWindowViewModel(IRegionManager regionManager, ISyncSettingService settingService,
      IEventAggregator eventAggregator, IProgressService progressService,
      IWorkerService workerService, IContainerExtension containerExtension, IHelpPageService helpPageService,
      ISettingsChangeTrackerService changeTrackerService)
    {
      _regionManager = regionManager;
      _settingService = settingService;
      _progressService = progressService;
      _workerService = workerService;
      _helpPageService = helpPageService;
      _changeTrackerService = changeTrackerService;
      _containerExtension = containerExtension;

      // The event payload becomes CurrentSetting on the UI thread, so bindings update safely
      // there.
      eventAggregator.GetEvent<CurrentSettingsChangedEvent>().Subscribe(s =>
      {
        CurrentSetting = s;
      }, ThreadOption.UIThread);

      // Unlike the other subscriptions, ProcessStatus runs on whatever thread publishes the
      // progress.
      eventAggregator.GetEvent<ProgressEvent>().Subscribe(ProcessStatus, ThreadOption.PublisherThread);
      eventAggregator.GetEvent<VersionCheckedEvent>().Subscribe(SetVersionCheck, ThreadOption.UIThread);
      eventAggregator.GetEvent<SettingsUndoRedoEvent>().Subscribe(UpdateUndoRedo, ThreadOption.UIThread);
      // The payload is ignored; the unsaved flag is always re-read from the change tracker.
      eventAggregator.GetEvent<SettingsUnsavedEvent>().Subscribe(s =>
          {
            SettingsUnsaved = _changeTrackerService.CurrentSettingChanged;
          },
        ThreadOption.UIThread);

      // Falls back to an empty result, so VersionCheck is not null before the first version event
      // arrives.
      _versionCheck = workerService.VersionCheckResult ?? new VersionCheckResult();
    }

    public DelegateCommand CancelProgressCommand
    {
      get { return _cancelProgressCommand ?? (_cancelProgressCommand = new DelegateCommand(CancelProgress)); }
    }

    public SyncSettings CurrentSetting
    {
      get { return _currentSetting; }
      set { SetProperty(ref _currentSetting, value); }
    }

    public DelegateCommand GotoLastEventCommand
    {
      get { return _gotoLastEventCommand ?? (_gotoLastEventCommand = new DelegateCommand(GotoLastEvent)); }
    }

    public bool HasProgress
    {
      get { return _hasProgress; }
      set { SetProperty(ref _hasProgress, value); }
    }

    public bool HasProgressError
    {
      get { return _hasProgressError; }
      set { SetProperty(ref _hasProgressError, value); }
    }

    public bool HasProgressSuccess
    {
      get { return _hasProgressSuccess; }
      set { SetProperty(ref _hasProgressSuccess, value); }
    }

    public bool HasProgressWarning
    {
      get { return _hasProgressWarning; }
      set { SetProperty(ref _hasProgressWarning, value); }
    }

    public double ProgressValue
    {
      get { return _progressValue; }
      set { SetProperty(ref _progressValue, value); }
    }

    public bool IsSettingsView
    {
      get { return _isSettingsView; }
      set { SetProperty(ref _isSettingsView, value); }
    }

    public DelegateCommand RedoCommand
    {
      get
      {
        // CanRedo is evaluated only when CanExecuteChanged is raised, which UpdateUndoRedo does
        // after each undo/redo event.
        return _redoCommand ?? (_redoCommand = new DelegateCommand(RedoSettings, _changeTrackerService.CanRedo));
      }
    }

    public DelegateCommand SaveAsCommand
    {
      get { return _saveAsCommand ?? (_saveAsCommand = new DelegateCommand(SaveAs)); }
    }

    public DelegateCommand SaveTemplateCommand
    {
      get { return _saveTemplateCommand ?? (_saveTemplateCommand = new DelegateCommand(SaveTemplate)); }
    }

    public DelegateCommand SaveCommand
    {
      get { return _saveCommand ?? (_saveCommand = new DelegateCommand(Save)); }
    }

    public bool SettingsUnsaved
    {
      get { return _settingsUnsaved; }
      set { SetProperty(ref _settingsUnsaved, value); }
    }

    public DelegateCommand ShowHelpCommand
    {
      get { return _showHelpCommand ?? (_showHelpCommand = new DelegateCommand(ShowHelp)); }
    }

    public DelegateCommand ShowSettingsCommand
    {
      get { return _showSettingsCommand ?? (_showSettingsCommand = new DelegateCommand(ShowSettings)); }
    }

    /// <summary>
    /// Start text, also restored when a null progress status arrives.
    /// </summary>
    private string _statusMessage = "Ready to go";

    public string StatusMessage
    {
      get { return _statusMessage; }
      set { SetProperty(ref _statusMessage, value); }
    }

    public DelegateCommand UndoCommand
    {
      get { return _undoCommand ?? (_undoCommand = new DelegateCommand(UndoSettings, _changeTrackerService.CanUndo)); }
    }

    public DelegateCommand UpdateCommand
    {
      get { return _updateCommand ?? (_updateCommand = new DelegateCommand(Update)); }
    }

    public VersionCheckResult VersionCheck
    {
      get { return _versionCheck; }
      set { SetProperty(ref _versionCheck, value); }
    }

    /// <summary>
    /// When settings are unsaved and no shutdown was confirmed, the close is cancelled, a dialog is
    /// shown, and on most answers the app is shut down explicitly.
    /// </summary>
    public async void OnClosing(CancelEventArgs e)
    {
      if (_changeTrackerService.CheckCurrentSettingChanged() && !_shutdown)
      {
        // This must happen before the await, because the caller reads e.Cancel as soon as this
        // async void method returns at its first await.
        e.Cancel = true;

        // Answers: Affirmative saves and then quits, "Don't save" (the auxiliary button) quits
        // without saving, and Negative or dismissing the dialog keeps the window open.
        var result = await _containerExtension.Resolve<IShowDialogService>().ShowDialog("Settings not saved",
          "Current settings profile is not saved, save it now?",
          MessageDialogStyle.AffirmativeAndNegativeAndSingleAuxiliary,
          new MetroDialogSettings { AffirmativeButtonText = "Save now", FirstAuxiliaryButtonText = "Don't save", DialogResultOnCancel = MessageDialogResult.Negative });

        if (result == MessageDialogResult.Affirmative)
        {
          _settingService.SaveSettings(_settingService.Current, _settingService.Current.CurrentPath);
        }

        // Covers both Affirmative and FirstAuxiliary, so both save-and-quit and
        // quit-without-saving reach Shutdown.
        if (result != MessageDialogResult.Negative)
        {
          _shutdown = true;
          Application.Current.Shutdown();
        }
      }
    }

    public async Task OnLoaded()
    {
      // The three loads run one after another on background tasks, in this order, so the UI thread
      // stays free while they run.
      await Task.Factory.StartNew(() => _settingService.LoadRecentSettings());
      await Task.Factory.StartNew(() => _settingService.LoadSettings(SyncGlobalConstants.SyncToolAppDataPath));

      await Task.Factory.StartNew(() => _helpPageService.LoadHelpPages());
      // The handler is attached only after loading finishes, so navigations made before this point
      // do not update IsSettingsView.
      _regionManager.Regions["MainContent"].NavigationService.Navigated += NavigationService_Navigated;
      // Replays the result taken at construction, so an inactive version found before the window
      // loaded still raises its dialog.
      SetVersionCheck(VersionCheck);
    }

    private void CancelProgress()
    {
      _progressService.CurrentProgress?.Cancel();
    }

    private void GotoLastEvent()
    {
      // Navigates only when the last run ended with an error or a warning. Otherwise the command
      // does nothing.
      if (HasProgressError || HasProgressWarning)
      {
        _regionManager.RequestNavigate("SettingDetails", "RecentEvents");
      }
    }

    /// <summary>
    /// Maps one progress report onto the status bar. A null status resets everything to idle, a
    /// FinalProgressStatus ends the run, and any other status means the task is still running.
    /// </summary>
    private async void ProcessStatus(ProgressStatus status)
    {
      if (status == null)
      {
        HasProgress = false;
        HasProgressError = false;
        HasProgressSuccess = false;
        HasProgressWarning = false;
        StatusMessage = "Ready to go";
        return;
      }

      if (status is FinalProgressStatus finalStatus)
      {
        HasProgress = false;
        // Success needs no error, no cancel and no warnings. For example, a run that was canceled
        // with warnings shows neither success nor warning text.
        HasProgressSuccess = !finalStatus.IsErrored && !finalStatus.IsCanceled && !finalStatus.HasWarnings;
        // Error is checked first. A status that is both errored and canceled reads "[ERROR] "
        // followed by the first line of LastStatus.
        StatusMessage = finalStatus.IsErrored
          ? "[ERROR] " + finalStatus.LastStatus.FirstLine()
          : finalStatus.IsCanceled
            ? "Task canceled"
            : finalStatus.HasWarnings
              ? "Task completed successfully but with warnings"
              : "Task completed successfully";
        HasProgressError = finalStatus.IsErrored;
        // The warning flag is suppressed when the run errored, so the error look wins.
        HasProgressWarning = finalStatus.HasWarnings && !finalStatus.IsErrored;

        // This final event triggers a fresh version check, whose result comes back through
        // VersionCheckedEvent.
        if (finalStatus.EventId == EEventId.CheckingVersionNotActiveError)
        {
          _workerService.CheckVersion();
        }

        if (finalStatus.IsErrored)
        {
          // Details are appended under a "Details:" heading only when they contain more than
          // whitespace.
          var result = await _containerExtension.Resolve<IShowDialogService>().ShowDialog("ERROR",
            finalStatus.LastStatus.FirstLine() + (string.IsNullOrWhiteSpace(finalStatus.Details) ? "" : "\r\n\r\nDetails:\r\n" + finalStatus.Details),
            MessageDialogStyle.AffirmativeAndNegative,
            new MetroDialogSettings { AffirmativeButtonText = "Show logs" });

          if (result == MessageDialogResult.Affirmative)
          {
            _regionManager.RequestNavigate("SettingDetails", "RecentLogs");
          }
        }
      }
      else
      {
        HasProgress = true;
        HasProgressSuccess = false;
        HasProgressWarning = false;
        // Only the first line of LastStatus is shown, with a "[ERROR] " or "Canceling... " prefix
        // when that applies.
        StatusMessage = (status.IsErrored ? "[ERROR] " : status.IsCanceled ? "Canceling... " : "") + status.LastStatus.FirstLine();
        // Value is scaled by 100. For example, 0.25 becomes 25.
        ProgressValue = status.Value * 100;
        HasProgressError = status.IsErrored;
      }
    }

    private void RedoSettings()
    {
      _changeTrackerService.Redo();
    }

    /// <summary>
    /// Stores the result, then at most once shows the inactive-version dialog, with an option to
    /// open LatestLocation.
    /// </summary>
    private async void SetVersionCheck(VersionCheckResult versionCheck)
    {
      VersionCheck = versionCheck;

      if (!_versionErrorShown)
      {
        // Comparing with false also handles a null result, since null?.IsActive yields null and
        // shows no dialog.
        if (versionCheck?.IsActive == false)
        {
          // The flag is set before the await, so a second event that arrives while the dialog is
          // open does not open another one.
          _versionErrorShown = true;
          var result = await _containerExtension.Resolve<IShowDialogService>().ShowDialog("Inactive Synctool",
            versionCheck.InactiveMessage,
            MessageDialogStyle.AffirmativeAndNegative,
            new MetroDialogSettings { AffirmativeButtonText = "Download now" });

          if (result == MessageDialogResult.Affirmative)
          {
            Process.Start(VersionCheck.LatestLocation);
          }
        }
      }
    }

    private void SaveAs()
    {
      // A null result ends both SaveAs and SaveTemplate without saving. Otherwise the returned
      // value is used as the target path.
      var fileDialog = _settingService.ShowSaveDialog();
      if (fileDialog != null)
      {
        _settingService.SaveSettings(_settingService.Current, fileDialog);
      }
    }

    private void SaveTemplate()
    {
      var fileDialog = _settingService.ShowSaveDialog();
      if (fileDialog != null)
      {
        _settingService.SaveAsTemplate(_settingService.Current, fileDialog);
      }
    }

    private void Save()
    {
      // Writes to the profile's own path, the same call OnClosing uses for "Save now".
      _settingService.SaveSettings(_settingService.Current, _settingService.Current.CurrentPath);
    }

    private void ShowHelp()
    {
      _regionManager.RequestNavigate("MainOverlay", "About");
    }

    private void ShowSettings()
    {
      _regionManager.RequestNavigate("MainOverlay", "ApplicationSettings");
    }

    private void UndoSettings()
    {
      _changeTrackerService.Undo();
    }

    /// <summary>
    /// The settings payload is unused. The event only prompts both commands to query the change
    /// tracker again.
    /// </summary>
    private void UpdateUndoRedo(SyncSettings settings)
    {
      UndoCommand.RaiseCanExecuteChanged();
      RedoCommand.RaiseCanExecuteChanged();
    }

    private async void Update()
    {
      // The dialog text includes LatestVersion, and only Affirmative starts LatestLocation.
      var result = await _containerExtension.Resolve<IShowDialogService>().ShowDialog("Update Synctool",
        "A new version of the Synctool " + VersionCheck.LatestVersion + " is available for download.",
        MessageDialogStyle.AffirmativeAndNegative,
        new MetroDialogSettings { AffirmativeButtonText = "Download now", NegativeButtonText = "Later" });

      if (result == MessageDialogResult.Affirmative)
      {
        Process.Start(VersionCheck.LatestLocation);
      }
    }

    private void NavigationService_Navigated(object sender, RegionNavigationEventArgs e)
    {
      // Exact string match, so any other URI, including one with parameters, sets IsSettingsView
      // to false.
      if (e.Uri.ToString() == "ProfileOverview")
      {
        IsSettingsView = true;
      }
      else
      {
        IsSettingsView = false;
      }
    }
  }
}
