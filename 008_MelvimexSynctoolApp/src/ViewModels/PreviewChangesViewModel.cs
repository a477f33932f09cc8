/*
 * View model that shows the changes a sync would make. It takes them from the process service at
 * construction and runs the compare phase again whenever data is reloaded.
 */
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.DataModel;

namespace Melvimex.Synctool.App.ViewModels
{
  internal class PreviewChangesViewModel : DataViewModelBase
  {
    private ResourceChanges _previewData = new ResourceChanges();

    public PreviewChangesViewModel(ISyncSettingService settingService, IWorkerService workerService,
        IResourceExportService resourceExportService)
        : base(settingService, workerService, resourceExportService)
    {
      PreviewData = _processService.Changes ?? new ResourceChanges();
    }

    public ResourceChanges PreviewData
    {
      get { return _previewData; }
      set { SetProperty(ref _previewData, value); }
    }

    protected override object GetExportData()
    {
      return PreviewData;
    }

    /// <summary>
    /// Clears the preview, marks the source and target load phases invalid, and awaits Compare. A
    /// null Changes result falls back to an empty ResourceChanges. Busy stays true for the whole
    /// run.
    /// </summary>
    protected async override void LoadData()
    {
      Busy = true;
      PreviewData = new ResourceChanges();
      _processService.InvalidatePhase(ESyncProcessPhase.LoadSources);
      _processService.InvalidatePhase(ESyncProcessPhase.LoadTarget);
      await _processService.StartPhase(ESyncProcessPhase.Compare);
      PreviewData = _processService.Changes ?? new ResourceChanges();
      Busy = false;
    }
  }
}
