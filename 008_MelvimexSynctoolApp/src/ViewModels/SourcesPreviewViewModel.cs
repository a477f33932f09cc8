/*
 * Previews the data read from the sources. It starts with the process service's cached Source and,
 * on reload, invalidates and reruns only the LoadSources phase before reading Source again. A null
 * result becomes an empty SourceResources, and export receives the same object.
 */
using System;
using Melvimex.Synctool.App.DefaultValues;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Source;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class SourcesPreviewViewModel : DataViewModelBase
    {
        #region Private Fields
        private SourceResources _previewData = new SourceResources();
        #endregion Private Fields

        #region Public Constructors
        public SourcesPreviewViewModel(ISyncSettingService settingService, IWorkerService workerService, IResourceExportService resourceExportService) : base(settingService, workerService, resourceExportService)
        {
            PreviewData = _processService.Source ?? new SourceResources();
        }
        #endregion Public Constructors

        #region Public Properties

        public SourceResources PreviewData { get => _previewData; set => SetProperty(ref _previewData, value); }

        #endregion Public Properties

        #region Protected Methods
        protected override object GetExportData()
        {
            return PreviewData;
        }
        protected override async void LoadData()
        {
            Busy = true;

            // Clearing the preview before the awaited load keeps old data from showing while Busy
            // is true.
            PreviewData = new SourceResources();

            _processService.InvalidatePhase(ESyncProcessPhase.LoadSources);
            await _processService.StartPhase(ESyncProcessPhase.LoadSources);

            PreviewData = _processService.Source ?? new SourceResources();
         
            Busy = false;
        }
        #endregion Protected Methods
    }
}
