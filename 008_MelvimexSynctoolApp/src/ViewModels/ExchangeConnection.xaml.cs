/*
 * Backs the Exchange connection page. The user can pick a certificate file, and its path is
 * written into the current source's Exchange settings. The page also runs a connection test and
 * shows the result as a three-state flag.
 */
using System.Windows.Forms;
using Prism.Commands;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ExchangeConnectionViewModel : SourceViewModelBase
    {
        internal DelegateCommand _browseCertificateCommand;
        private readonly IWorkerService _workerService;
        /// <summary>
        /// Null before any test and while a test is running; true or false is the outcome of the
        /// last test.
        /// </summary>
        private bool? _connection;
        private DelegateCommand _testConnectionCommand;

        /// <summary>
        /// Built lazily on first access and reused afterwards, so bindings always get the same
        /// command instance.
        /// </summary>
        public DelegateCommand BrowseCertificateCommand =>
            _browseCertificateCommand ?? (_browseCertificateCommand = new DelegateCommand(BrowseCertificate));

        public bool? Connection
        {
            get => _connection;
            set => SetProperty(ref _connection, value);
        }

        public DelegateCommand TestConnectionCommand =>
            _testConnectionCommand ?? (_testConnectionCommand = new DelegateCommand(TestConnection));

        public ExchangeConnectionViewModel(ISyncSettingService settingService,
            IWorkerService workerService) : base(settingService)
        {
            _workerService = workerService;
        }

        private void BrowseCertificate()
        {
            var dialog = new OpenFileDialog
            {
                DefaultExt = ".*",
                Filter = "All Files (*.*)|*.*"
            };

            // Only an OK result stores the path; cancelling the dialog leaves the stored location
            // unchanged.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Source.ExchangeSettings.ExchangeCertificateLocation = dialog.FileName;
                // The path lives in a nested object, so the change is announced on Source as a
                // whole to make bindings reread it.
                RaisePropertyChanged(nameof(Source));
            }
        }

        private async void TestConnection()
        {
            // Resetting to null before the await clears the previous outcome in the view while the
            // test is in flight.
            Connection = null;
            var result = await _workerService.GetSyncProcessService(Settings).TestSourceConnection(Source);
            Connection = result;
        }
    }
}
