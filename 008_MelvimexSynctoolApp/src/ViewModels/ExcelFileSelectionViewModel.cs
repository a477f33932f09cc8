/*
 * Source settings screen for Excel-based import. Browse stores a chosen workbook or CSV path in
 * Source.ExcelSyncSettings. DownloadExample asks the sync process service for example file bytes
 * of the kind picked in a save dialog and writes them to disk.
 */
using System.IO;
using System.Windows.Forms;
using Prism.Commands;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Source;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ExcelFileSelectionViewModel : SourceViewModelBase
    {
        #region Private Fields
        private readonly IWorkerService _workerService;
        private DelegateCommand _browseCommand;
        private DelegateCommand _downloadExampleCommand;
        #endregion Private Fields

        #region Public Constructors
        public ExcelFileSelectionViewModel(ISyncSettingService settingService, IWorkerService workerService) : base(settingService)
        {
            _workerService = workerService;
        }
        #endregion Public Constructors

        #region Public Properties
        public DelegateCommand BrowseCommand => _browseCommand ?? (_browseCommand = new DelegateCommand(Browse));

        public DelegateCommand DownloadExampleCommand => _downloadExampleCommand ?? (_downloadExampleCommand = new DelegateCommand(DownloadExample));
        #endregion Public Properties

        #region Private Methods
        private void Browse()
        {
            var fileSelectDialog = new OpenFileDialog
            {
                DefaultExt = ".xlsx",
                Filter = "Excel Files (*.xlsx)|*.xlsx|Old Excel Files (*.xls)|*.xls|CSV Files (*.csv)|*.csv|All Files (*.*)|*.*"
            };

            if (fileSelectDialog.ShowDialog() == DialogResult.OK)
            {
                Source.ExcelSyncSettings.ExcelFilePath = fileSelectDialog.FileName;
                // The path is changed inside Source, so a change notice for Source is raised to
                // make bindings read it again.
                RaisePropertyChanged(nameof(Source));
            }
        }

        private void DownloadExample()
        {
            var fileSelectDialog = new SaveFileDialog
            {
                DefaultExt = ".xlsx",
                Filter = "Excel Files (*.xlsx)|*.xlsx|User CSV Files (*.csv)|*.csv|Group CSV Files (*.csv)|*.csv|All Files (*.*)|*.*"
            };

            if (fileSelectDialog.ShowDialog() == DialogResult.OK)
            {
                ESourceExampleType type;

                // FilterIndex is one-based: 2 is User CSV and 3 is Group CSV, while 1 (Excel) and
                // 4 (All Files) fall to the default, so saving under All Files yields an Excel
                // example.
                switch(fileSelectDialog.FilterIndex)
                {
                    case 2:
                        type = ESourceExampleType.UserCSV;
                        break;
                    case 3:
                        type = ESourceExampleType.GroupCSV;
                        break;
                    default:
                        type = ESourceExampleType.Excel;
                        break;
                }

                // A process service is fetched for the current Settings on each call, and the
                // returned bytes replace any existing file of that name.
                var data = _workerService.GetSyncProcessService(Settings).CreateExcelExample(Source, type);
                File.WriteAllBytes(fileSelectDialog.FileName, data);
            }
        }
        #endregion Private Methods
    }
}
