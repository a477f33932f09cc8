/*
 * Shared base for data preview screens: it gets a sync process service for the current Settings,
 * exposes busy and details state for the view, and offers commands to reload, copy, inspect and
 * export data. Subclasses supply the data by overriding LoadData and GetExportData. ExportData
 * asks for that object, lets the user pick a file, and hands the object to the export service
 * method that matches its runtime type. The details panel is driven by Details and ShowDetails,
 * which ShowDetailsView sets together and CloseDetails clears.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Threading.Tasks;
using System.Windows;
using Melvimex.Synctool.App.DefaultValues;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Source;
using Melvimex.Synctool.Worker.Target;
using Melvimex.Synctool.App.ViewModels.Utils;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class DataViewModelBase : SourceViewModelBase
    {
        #region Protected Fields
        protected readonly ISyncProcessService _processService;
        protected readonly IResourceExportService _resourceExportService;
        #endregion Protected Fields

        #region Private Fields
        private bool _busy;
        private DelegateCommand _closeDetailsCommand;
        private DelegateCommand<IToStringEx> _copyResourceCommand;
        private string _details;
        private DelegateCommand _exportDataCommand;
        private DelegateCommand _loadDataCommand;
        private bool _showDetails;
        private DelegateCommand<IToStringEx> _showDetailsViewCommand;
        #endregion Private Fields

        #region Public Constructors
        public DataViewModelBase(ISyncSettingService settingService, IWorkerService workerService, IResourceExportService resourceExportService) : base(settingService)
        {
            _resourceExportService = resourceExportService;
            // The process service is bound to this view model's Settings once, here; subclasses
            // use it through the protected field for loading and for reading results.
            _processService = workerService.GetSyncProcessService(Settings);
        }
        #endregion Public Constructors

        #region Public Properties
        /// <summary>
        /// The preview subclasses set this around their awaited loads so the view can show
        /// progress.
        /// </summary>
        public bool Busy
        {
            get { return _busy; }
            set { SetProperty(ref _busy, value); }
        }

        public DelegateCommand CloseDetailsCommand => _closeDetailsCommand ?? (_closeDetailsCommand = new DelegateCommand(CloseDetails));

        public DelegateCommand<IToStringEx> CopyResourceCommand => _copyResourceCommand ?? (_copyResourceCommand = new DelegateCommand<IToStringEx>(CopyResource));

        public string Details
        {
            get { return _details; }
            set { SetProperty(ref _details, value); }
        }

        public DelegateCommand ExportDataCommand => _exportDataCommand ?? (_exportDataCommand = new DelegateCommand(ExportData));

        public DelegateCommand LoadDataCommand => _loadDataCommand ?? (_loadDataCommand = new DelegateCommand(LoadData));

        public bool ShowDetails
        {
            get { return _showDetails; }
            set { SetProperty(ref _showDetails, value); }
        }

        public DelegateCommand<IToStringEx> ShowDetailsViewCommand => _showDetailsViewCommand ?? (_showDetailsViewCommand = new DelegateCommand<IToStringEx>(ShowDetailsView));
        #endregion Public Properties

        #region Protected Methods
        /// <summary>
        /// Returns null here, which makes ExportData do nothing; subclasses return the object to
        /// export.
        /// </summary>
        protected virtual object GetExportData()
        {
            return null;
        }

        /// <summary>
        /// Empty by default, so LoadDataCommand has no effect unless a subclass overrides it.
        /// </summary>
        protected virtual void LoadData()
        {
        }
        #endregion Protected Methods

        #region Private Methods
        private void CloseDetails()
        {
            ShowDetails = false;
        }

        private void CopyResource(IToStringEx resource)
        {
            // The text copied is the item's extended string form, the same text ShowDetailsView
            // displays.
            Clipboard.SetText(resource.ToExtendedString());
        }

        /// <summary>
        /// No dialog is shown when there is no data or no export service, and the dialog is
        /// disposed by the using block after the choice.
        /// </summary>
        private async void ExportData()
        {
            var data = GetExportData();

            if (data != null && _resourceExportService != null)
            {
                using (var fileSelectDialog = new System.Windows.Forms.SaveFileDialog())
                {
                    // The default extension is added when the user types a name without one, and
                    // the filter list starts on Excel workbooks.
                    fileSelectDialog.DefaultExt = ".xlsx";
                    fileSelectDialog.Filter = "Excel Files (*.xlsx)|*.xlsx|All Files (*.*)|*.*";

                    var result = fileSelectDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        var filename = fileSelectDialog.FileName;

                        // The data is tested in order as Resources, ResourceChanges and
                        // UpdateResults, and the first match picks ExportResource, ExportChanges
                        // or ExportUpdate. Any other type is written nowhere, even after the user
                        // has confirmed a file name.
                        var resources = data as Resources;
                        if (resources != null)
                        {
                            // The export is started as a task and awaited. The second argument is
                            // the inverse of NoSSOLogin, so it is true when SSO login is not
                            // turned off.
                            await Task.Factory.StartNew(() => _resourceExportService.ExportResource(resources, !Settings.UpdateSettings.NoSSOLogin, filename));
                        }
                        else
                        {
                            var changes = data as ResourceChanges;
                            if (changes != null)
                            {
                                await Task.Factory.StartNew(() => _resourceExportService.ExportChanges(changes, !Settings.UpdateSettings.NoSSOLogin, filename));
                            }
                            else
                            {
                                var updates = data as UpdateResults;
                                if (updates != null)
                                {
                                    await Task.Factory.StartNew(() => _resourceExportService.ExportUpdate(updates, !Settings.UpdateSettings.NoSSOLogin, filename));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Details is filled before ShowDetails turns true, so the panel has its text when it
        /// opens.
        /// </summary>
        private void ShowDetailsView(IToStringEx user)
        {
            Details = user.ToExtendedString();
            ShowDetails = true;
        }
        #endregion Private Methods
    }
}
