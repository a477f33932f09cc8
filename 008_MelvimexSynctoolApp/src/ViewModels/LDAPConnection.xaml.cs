/*
 * Backs the LDAP connection page by running a source connection test through the worker's sync
 * process service and showing the outcome as a nullable flag.
 */
using Prism.Commands;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class LDAPConnectionViewModel : SourceViewModelBase
    {
        private readonly IWorkerService _workerService;
        private bool? _connection;
        private DelegateCommand _testConnectionCommand;

        public bool? Connection
        {
            get => _connection;
            set => SetProperty(ref _connection, value);
        }

        public DelegateCommand TestConnectionCommand =>
            _testConnectionCommand ?? (_testConnectionCommand = new DelegateCommand(TestConnection));

        public LDAPConnectionViewModel(ISyncSettingService settingService,
            IWorkerService workerService) : base(settingService)
        {
            _workerService = workerService;
        }

        private async void TestConnection()
        {
            // Null marks the test as running, so the view drops the previous true or false until
            // the new result arrives.
            Connection = null;
            var result = await _workerService.GetSyncProcessService(Settings).TestSourceConnection(Source);
            Connection = result;
        }
    }
}
