/*
 * Shows the results of the last update run. On construction it takes the update results held by
 * the process service, or an empty set when there are none. It then records whether any of the
 * result lists has an entry. The same results object is what gets exported.
 */
using System.Linq;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ReviewUpdatesViewModel : DataViewModelBase
    {
        private bool _anyResults;
        private UpdateResults _updateResults = new UpdateResults();

        public bool AnyResults
        {
            get => _anyResults;
            set => SetProperty(ref _anyResults, value);
        }

        public UpdateResults UpdateResults
        {
            get => _updateResults;
            set => SetProperty(ref _updateResults, value);
        }

        public ReviewUpdatesViewModel(ISyncSettingService settingService, IWorkerService workerService,
            IResourceExportService resourceExportService) : base(settingService, workerService, resourceExportService)
        {
            UpdateResults = _processService.UpdateResults ?? new UpdateResults();
            // Computed once, here; assigning UpdateResults later does not recompute this flag. Any
            // single non-empty list, e.g. one added user, makes it true.
            AnyResults = UpdateResults.AddedGroups.Any()
                         || UpdateResults.AddedUsers.Any()
                         || UpdateResults.DisabledGroups.Any()
                         || UpdateResults.DisabledUsers.Any()
                         || UpdateResults.RemovedGroups.Any()
                         || UpdateResults.RemovedUsers.Any()
                         || UpdateResults.UpdatedGroups.Any()
                         || UpdateResults.UpdatedUsers.Any()
                         || UpdateResults.UpdatedUserSecrets.Any();
        }

        protected override object GetExportData()
        {
            return UpdateResults;
        }
    }
}
