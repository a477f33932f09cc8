/*
 * Shows a preview of the target resources that the shared process service loads in its LoadTarget
 * phase. The constructor shows any target already loaded. LoadData invalidates that phase and
 * starts it again, then shows the new result, with Busy set during the load. Export returns
 * whatever is being shown.
 */
using Prism.Commands;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class TargetDataPreviewViewModel : DataViewModelBase
    {
        public TargetResources PreviewData
        {
            get { return _previewData; }
            set { SetProperty(ref _previewData, value); }
        }

        private TargetResources _previewData = new TargetResources();

        public TargetDataPreviewViewModel(ISyncSettingService settingService, IWorkerService workerService, IResourceExportService resourceExportService) : base(settingService, workerService, resourceExportService)
        {
            // A null Target is replaced by an empty instance, so bindings never see null.
            PreviewData = _processService.Target ?? new TargetResources();
        }

        protected override object GetExportData()
        {
            return PreviewData;
        }

        protected override async void LoadData()
        {
            Busy = true;
            // Empties the preview first, so the old data is not shown while the reload runs.
            PreviewData = new TargetResources();

            _processService.InvalidatePhase(ESyncProcessPhase.LoadTarget);
            await _processService.StartPhase(ESyncProcessPhase.LoadTarget);
            // Busy is cleared only after this await completes.
            PreviewData = _processService.Target ?? new TargetResources();
            Busy = false;
        }
    }
}
