/*
 * Runs the synchronize page in three stages: it shows the process service's steps, runs a trial
 * update, and has the user tick each safety override the trial reports before the real update
 * runs. Step changes arrive through the event aggregator on the UI thread. They replace entries in
 * the bound load and update lists, and the stage number 1–4 is recomputed after each change. The
 * finish command stays disabled until every required override is ticked, and a delete override
 * adds a confirmation before the update phase starts. Detail commands navigate the SettingDetails
 * region to preview or review tabs.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Comparer;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class SynchronizeViewModel : SettingsViewModelBase
    {
        #region Private members

        private readonly ISyncProcessService _processService;
        private readonly IRegionManager _regionManager;
        private DelegateCommand<string> _changedDetailsCommand;
        private DelegateCommand _closeConfirmCommand;
        private DelegateCommand _confirmDeleteCommand;
        private int _currentStepPhase;
        private DelegateCommand _finishSyncCommand;
        private bool _inProgress;
        private DelegateCommand _restartSyncCommand;
        private SyncProcessStep _reviewStep;
        /// <summary>
        /// One selectable item per override the last trial run marked as required, keyed by the
        /// feature; rebuilt in the constructor and after each successful trial run.
        /// </summary>
        private EasyDictionary<ESafetyFeatures, SelectableItem<ESafetyFeatures>> _safetyFeaturesMap;
        /// <summary>
        /// Number of ticked overrides, recounted by SafetyFeatureSelected on every toggle.
        /// </summary>
        private int _selectedSafetyFeatures;
        private bool _showConfirm;
        private bool _started;
        private DelegateCommand _startSyncCommand;
        private DelegateCommand<string> _switchToPageCommand;
        private UpdateResults _trialResults;
        private DelegateCommand<string> _updatedDetailsCommand;
        private bool _validSettings;

        #endregion Private members

        #region Properties

        /// <summary>
        /// Commands are created on first access and cached, so bindings always see the same
        /// instance.
        /// </summary>
        public DelegateCommand<string> ChangedDetailsCommand =>
            _changedDetailsCommand ?? (_changedDetailsCommand = new DelegateCommand<string>(ChangedDetails));

        public DelegateCommand CloseConfirmCommand =>
            _closeConfirmCommand ?? (_closeConfirmCommand = new DelegateCommand(() => ShowConfirm = false));

        public DelegateCommand ConfirmDeleteCommand =>
            _confirmDeleteCommand ?? (_confirmDeleteCommand = new DelegateCommand(ConfirmDelete));

        /// <summary>
        /// Stage indicator from 1 to 4, written only by UpdateCurrentStepPhase.
        /// </summary>
        public int CurrentStepPhase
        {
            get => _currentStepPhase;
            set => SetProperty(ref _currentStepPhase, value);
        }

        /// <summary>
        /// Enablement comes from CanFinishSync and is re-queried through RaiseCanExecuteChanged
        /// whenever an override is toggled.
        /// </summary>
        public DelegateCommand FinishSyncCommand =>
            _finishSyncCommand ?? (_finishSyncCommand = new DelegateCommand(FinishSync, CanFinishSync));

        public bool InProgress
        {
            get => _inProgress;
            set => SetProperty(ref _inProgress, value);
        }

        public ObservableCollection<SyncProcessStep> LoadSteps { get; private set; } = new ObservableCollection<SyncProcessStep>();

        public DelegateCommand RestartSyncCommand =>
            _restartSyncCommand ?? (_restartSyncCommand = new DelegateCommand(RestartSync));

        public SyncProcessStep ReviewStep
        {
            get => _reviewStep;
            private set => SetProperty(ref _reviewStep, value);
        }

        public EasyDictionary<ESafetyFeatures, SelectableItem<ESafetyFeatures>> SafetyFeaturesMap
        {
            get => _safetyFeaturesMap;
            set => SetProperty(ref _safetyFeaturesMap, value);
        }

        public int SelectedSafetyFeatures
        {
            get => _selectedSafetyFeatures;
            set => SetProperty(ref _selectedSafetyFeatures, value);
        }

        public bool ShowConfirm
        {
            get => _showConfirm;
            set => SetProperty(ref _showConfirm, value);
        }

        public bool Started
        {
            get => _started;
            set => SetProperty(ref _started, value);
        }

        public DelegateCommand StartSyncCommand =>
            _startSyncCommand ?? (_startSyncCommand = new DelegateCommand(StartSync));

        public DelegateCommand<string> SwitchToPageCommand =>
            _switchToPageCommand ?? (_switchToPageCommand = new DelegateCommand<string>(SwitchToPage));

        public UpdateResults TrialResults
        {
            get => _trialResults;
            set => SetProperty(ref _trialResults, value);
        }

        public DelegateCommand<string> UpdatedDetailsCommand =>
            _updatedDetailsCommand ?? (_updatedDetailsCommand = new DelegateCommand<string>(UpdatedDetails));

        public ObservableCollection<UpdateResultSummary> UpdateResults { get; private set; } = new ObservableCollection<UpdateResultSummary>();

        public ObservableCollection<SyncProcessStep> UpdateSteps { get; private set; } = new ObservableCollection<SyncProcessStep>();

        public bool ValidSettings
        {
            get => _validSettings;
            set => SetProperty(ref _validSettings, value);
        }

        #endregion Properties

        #region Constructor

        public SynchronizeViewModel(ISyncSettingService settingService, IRegionManager regionManager,
            IWorkerService workerService, IEventAggregator eventAggregator) : base(settingService)
        {
            _regionManager = regionManager;
            // The service is built from the base class Settings, and the steps, trial results,
            // overrides and update results below are read back from it.
            _processService = workerService.GetSyncProcessService(Settings);

            // Handlers run on the UI thread because they modify ObservableCollections and
            // properties bound to the view.
            eventAggregator.GetEvent<ProcessStepsChangedEvent>().Subscribe(StepsUpdate, ThreadOption.UIThread);
            eventAggregator.GetEvent<InProgressEvent>().Subscribe(p => InProgress = p, ThreadOption.UIThread);

            // Settings count as valid unless some validation entry is MissingCritical or Error; an
            // empty validation set counts as valid.
            ValidSettings = !_changeTrackerService.GetUpToDateValidation().Values
                .Any(v => v.State == EValidationState.MissingCritical || v.State == EValidationState.Error);

            SetSteps(_processService.Steps);
            // A missing trial result is replaced by an empty one so bindings never see null.
            TrialResults = _processService.TrialRunResults ?? new UpdateResults();

            // If SafetyOverrides or Required is null, the map is empty. ToDictionary throws if
            // Required lists the same feature twice.
            var map = _processService.SafetyOverrides?.Required?
                          .Select(f => new SelectableItem<ESafetyFeatures>(f, SafetyFeatureSelected))
                          .ToDictionary(s => s.Item, s => s)
                      ?? new Dictionary<ESafetyFeatures, SelectableItem<ESafetyFeatures>>();
            SafetyFeaturesMap = new EasyDictionary<ESafetyFeatures, SelectableItem<ESafetyFeatures>>(map);

            SetUpdateResults(_processService.UpdateResults);
        }

        #endregion Constructor

        #region Commands

        /// <summary>
        /// All returns true on an empty map, so finishing is allowed when the trial required no
        /// overrides.
        /// </summary>
        private bool CanFinishSync()
        {
            return SafetyFeaturesMap.Dictionary.Values.All(v => v.Selected);
        }

        private void ChangedDetails(string parameter)
        {
            var parameters = new NavigationParameters { { "tab", parameter } };
            _regionManager.RequestNavigate("SettingDetails", "PreviewUpdates", parameters);
        }

        /// <summary>
        /// Continuation of FinishSync after the user accepts the delete confirmation.
        /// </summary>
        private async void ConfirmDelete()
        {
            ShowConfirm = false;
            await FinishSyncImpl();
        }

        /// <summary>
        /// If DeleteGroups or DeleteUsers is required, only the dialog is shown.
        /// ConfirmDeleteCommand then proceeds and CloseConfirmCommand cancels.
        /// </summary>
        private async void FinishSync()
        {
            if (_processService.SafetyOverrides.Required.Contains(ESafetyFeatures.DeleteGroups)
                || _processService.SafetyOverrides.Required.Contains(ESafetyFeatures.DeleteUsers))
            {
                ShowConfirm = true;
            }
            else
            {
                await FinishSyncImpl();
            }
        }

        private async Task FinishSyncImpl()
        {
            // Repeats the CanFinishSync rule because the confirmation path runs without going
            // through that command's CanExecute.
            if (!SafetyFeaturesMap.Dictionary.All(kv => kv.Value.Selected))
            {
                return;
            }

            // Features is rebuilt from the map, which at this point is fully ticked, so it ends up
            // holding exactly the required features.
            _processService.SafetyOverrides.Features.Clear();
            SafetyFeaturesMap.Dictionary.Values
                .Select(v => v.Item)
                .ForEach(f => _processService.SafetyOverrides.Features.Add(f));

            // Results are refreshed only when the phase reports success; on failure the previous
            // summaries stay.
            if (await _processService.StartPhase(ESyncProcessPhase.Update, null))
            {
                SetUpdateResults(_processService.UpdateResults);
            }
        }

        /// <summary>
        /// Clears what the UI shows, marks both load phases as invalid, then goes through
        /// StartSync, which also invalidates the trial run phase before starting it.
        /// </summary>
        private void RestartSync()
        {
            TrialResults = new UpdateResults();
            UpdateResults.Clear();
            _processService.InvalidatePhase(ESyncProcessPhase.LoadTarget, null);
            _processService.InvalidatePhase(ESyncProcessPhase.LoadSources, null);
            StartSync();
        }

        /// <summary>
        /// Invalidating the trial run first makes it execute again even if it already finished. The
        /// override map is rebuilt only when the phase succeeds, so a failed run keeps the previous
        /// map.
        /// </summary>
        private async void StartSync()
        {
            Started = true;
            TrialResults = new UpdateResults();
            _processService.InvalidatePhase(ESyncProcessPhase.UpdateTrialRun, null);

            if (await _processService.StartPhase(ESyncProcessPhase.UpdateTrialRun, null))
            {
                TrialResults = _processService.TrialRunResults ?? new UpdateResults();

                var map = _processService.SafetyOverrides?.Required?
                              .Select(f => new SelectableItem<ESafetyFeatures>(f, SafetyFeatureSelected))
                              .ToDictionary(s => s.Item, s => s)
                          ?? new Dictionary<ESafetyFeatures, SelectableItem<ESafetyFeatures>>();
                SafetyFeaturesMap = new EasyDictionary<ESafetyFeatures, SelectableItem<ESafetyFeatures>>(map);
            }
        }

        /// <summary>
        /// Navigates the SettingDetails region to the named view without parameters.
        /// </summary>
        private void SwitchToPage(string page)
        {
            _regionManager.RequestNavigate("SettingDetails", page);
        }

        private void UpdatedDetails(string parameter)
        {
            var parameters = new NavigationParameters { { "tab", parameter } };
            _regionManager.RequestNavigate("SettingDetails", "ReviewUpdates", parameters);
        }

        #endregion Commands

        #region Helpers

        /// <summary>
        /// Both arguments are ignored: the count is taken from the whole map, then the finish
        /// command is told to re-evaluate.
        /// </summary>
        private void SafetyFeatureSelected(ESafetyFeatures feature, bool selected)
        {
            SelectedSafetyFeatures = SafetyFeaturesMap.Dictionary.Values.Count(v => v.Selected);
            FinishSyncCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The UpdateTrialRun step becomes ReviewStep and, not being Update or Report, is also
        /// added to LoadSteps. For steps [LoadSources, LoadTarget, UpdateTrialRun, Update, Report],
        /// LoadSteps gets the first three and UpdateSteps the last two.
        /// </summary>
        private void SetSteps(List<SyncProcessStep> steps)
        {
            foreach (var step in steps)
            {
                if (step.Phase == ESyncProcessPhase.UpdateTrialRun)
                {
                    ReviewStep = step;
                }

                if (step.Phase == ESyncProcessPhase.Update || step.Phase == ESyncProcessPhase.Report)
                {
                    UpdateSteps.Add(step);
                }
                else
                {
                    LoadSteps.Add(step);
                }
            }

            UpdateCurrentStepPhase();
        }

        /// <summary>
        /// Builds 18 candidate rows, the nine categories first for successes and then for failures,
        /// and keeps only rows with a non-zero count. For example, 3 users added successfully and 1
        /// failed give two rows: "3 added to users" marked successful and "1 added to users" marked
        /// failed.
        /// </summary>
        private void SetUpdateResults(UpdateResults results)
        {
            UpdateResults.Clear();
            if (results == null)
            {
                return;
            }

            var summaries = new List<UpdateResultSummary>();
            foreach (var success in new[] { true, false })
            {
                summaries.Add(Summary(results.AddedUsers.Count(r => r.Success == success), "added to", "users", success, "TabUsersAdded"));
                summaries.Add(Summary(results.AddedGroups.Count(r => r.Success == success), "added to", "groups", success, "TabGroupsAdded"));
                summaries.Add(Summary(results.UpdatedUsers.Count(r => r.Success == success), "updated in", "users", success, "TabUsersChanged"));
                summaries.Add(Summary(results.UpdatedGroups.Count(r => r.Success == success), "updated in", "groups", success, "TabGroupsChanged"));
                // User secret updates open the same details tab as ordinary user updates.
                summaries.Add(Summary(results.UpdatedUserSecrets.Count(r => r.Success == success), "updated in", "user secrets", success, "TabUsersChanged"));
                summaries.Add(Summary(results.DisabledUsers.Count(r => r.Success == success), "disabled in", "users", success, "TabUsersDisabled"));
                summaries.Add(Summary(results.DisabledGroups.Count(r => r.Success == success), "disabled in", "groups", success, "TabGroupsDisabled"));
                summaries.Add(Summary(results.RemovedUsers.Count(r => r.Success == success), "removed from", "users", success, "TabUsersRemoved"));
                summaries.Add(Summary(results.RemovedGroups.Count(r => r.Success == success), "removed from", "groups", success, "TabGroupsRemoved"));
            }

            UpdateResults.AddRange(summaries.Where(i => i.Count > 0));

            UpdateResultSummary Summary(int count, string operation, string subject, bool success, string detailsTab)
            {
                return new UpdateResultSummary
                {
                    Count = count,
                    Operation = operation,
                    Subject = subject,
                    Success = success,
                    DetailsTab = detailsTab
                };
            }
        }

        /// <summary>
        /// Receives changed steps from the service event and swaps them into the existing lists, so
        /// list positions never change.
        /// </summary>
        private void StepsUpdate(List<SyncProcessStep> stepsToUpdate)
        {
            foreach (var step in stepsToUpdate)
            {
                if (step.Phase == ESyncProcessPhase.UpdateTrialRun)
                {
                    // Clearing first forces a change notification even when the incoming step is
                    // the same object reference as the current ReviewStep.
                    ReviewStep = null;
                    ReviewStep = step;
                }

                var steps = step.Phase == ESyncProcessPhase.Update || step.Phase == ESyncProcessPhase.Report
                    ? UpdateSteps
                    : LoadSteps;
                // A step already in the list is removed and reinserted at the same index so the
                // collection raises a change and the view re-renders that item. A step not already
                // in the list is ignored.
                var index = steps.IndexOf(step);
                if (index >= 0)
                {
                    steps.RemoveAt(index);
                    steps.Insert(index, step);
                }
            }

            UpdateCurrentStepPhase();
        }

        private void UpdateCurrentStepPhase()
        {
            // Checks run from the latest stage backwards and the first match wins. A successful
            // Report gives 4. An Update step that is not Pending gives 3; a missing Update step
            // also gives 3, since null differs from Pending. A successful trial run gives 2.
            // Anything else gives 1.
            if (_processService.Steps.FirstOrDefault(s => s.Phase == ESyncProcessPhase.Report)?.State == ESyncProcessState.Success)
            {
                CurrentStepPhase = 4;
                return;
            }

            if (_processService.Steps.FirstOrDefault(s => s.Phase == ESyncProcessPhase.Update)?.State != ESyncProcessState.Pending)
            {
                CurrentStepPhase = 3;
                return;
            }

            if (_processService.Steps.FirstOrDefault(s => s.Phase == ESyncProcessPhase.UpdateTrialRun)?.State == ESyncProcessState.Success)
            {
                CurrentStepPhase = 2;
                return;
            }

            CurrentStepPhase = 1;
        }

        #endregion Helpers
    }
}
