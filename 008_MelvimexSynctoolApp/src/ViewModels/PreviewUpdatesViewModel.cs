/*
 * Shows the results of a trial update run. It starts with any results the process service already
 * holds; on reload it invalidates both load phases, runs the trial run phase and reads the new
 * results. AnyResults tells the view whether any of the result lists is non-empty, and export
 * receives the same results object.
 */
using System.Linq;
using Melvimex.Synctool.App.DefaultValues;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class PreviewUpdatesViewModel : DataViewModelBase
    {
        #region Private Fields
        private bool _anyResults;
        private UpdateResults _updateResults = new UpdateResults();
        #endregion Private Fields

        #region Public Constructors
        public PreviewUpdatesViewModel(ISyncSettingService settingService, IWorkerService workerService, IResourceExportService resourceExportService) : base(settingService, workerService, resourceExportService)
        {
            UpdateResults = _processService.TrialRunResults ?? new UpdateResults();
            UpdateAnyResult();
        }
        #endregion Public Constructors

        #region Public Properties
        public bool AnyResults
        {
            get { return _anyResults; }
            set { SetProperty(ref _anyResults, value); }
        }

        public UpdateResults UpdateResults { get => _updateResults; set => SetProperty(ref _updateResults, value); }
        #endregion Public Properties

        #region Protected Methods
        protected override object GetExportData()
        {
            // An UpdateResults object matches the last type ExportData checks, so it is written
            // through ExportUpdate.
            return UpdateResults;
        }
        protected override async void LoadData()
        {
            Busy = true;

            // The old results are replaced with an empty set first, so nothing stale is shown
            // while the run is in progress.
            UpdateResults = new UpdateResults();

            _processService.InvalidatePhase(ESyncProcessPhase.LoadSources);
            _processService.InvalidatePhase(ESyncProcessPhase.LoadTarget);

            await _processService.StartPhase(ESyncProcessPhase.UpdateTrialRun);

            UpdateResults = _processService.TrialRunResults ?? new UpdateResults();

            UpdateAnyResult();

            Busy = false;
        }
        #endregion Protected Methods

        #region Private Methods
        private void UpdateAnyResult()
        {
            // True as soon as one of the nine lists has an entry; for example, one updated user
            // secret and nothing else still gives true.
            AnyResults = UpdateResults.AddedGroups.Any() ||
                UpdateResults.AddedUsers.Any() ||
                UpdateResults.DisabledGroups.Any() ||
                UpdateResults.DisabledUsers.Any() ||
                UpdateResults.RemovedGroups.Any() ||
                UpdateResults.RemovedUsers.Any() ||
                UpdateResults.UpdatedGroups.Any() ||
                UpdateResults.UpdatedUsers.Any() ||
                UpdateResults.UpdatedUserSecrets.Any();
        }
        #endregion Private Methods
    }
}
