/*
 * Previews data loaded from a single source. Loading invalidates the source-load phase for that
 * source, reruns it through the process service and shows what comes back. Setting a source shows
 * whatever the service already holds for it. An empty resource set stands in whenever nothing is
 * available, and the preview is also what gets exported.
 */
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class SourceDataPreviewViewModel : DataViewModelBase
    {
        private SourceResources _previewData = new SourceResources();

        public SourceResources PreviewData
        {
            get => _previewData;
            set => SetProperty(ref _previewData, value);
        }

        public SourceDataPreviewViewModel(ISyncSettingService settingService, IWorkerService workerService,
            IResourceExportService resourceExportService) : base(settingService, workerService, resourceExportService)
        {
        }

        protected override object GetExportData()
        {
            return PreviewData;
        }

        protected override async void LoadData()
        {
            Busy = true;
            // Cleared first so old rows disappear from the view while loading runs.
            PreviewData = new SourceResources();
            // Invalidated before starting so the load phase runs again for this source.
            _processService.InvalidatePhase(ESyncProcessPhase.LoadSource, Source);
            await _processService.StartPhase(ESyncProcessPhase.LoadSource, Source);
            PreviewData = _processService.GetSource(Source) ?? new SourceResources();
            Busy = false;
        }

        protected override void OnSourceSet(SourceSettings source)
        {
            // Shows only data the service already holds for the source; nothing is loaded here.
            PreviewData = _processService.GetSource(Source) ?? new SourceResources();
        }
    }
}
