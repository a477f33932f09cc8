/*
 * Organizational units page model that adds nothing beyond its constructor to the shared source
 * page behaviour.
 */
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class OrganizationalUnitsViewModel : SourceViewModelBase
    {
        public OrganizationalUnitsViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }
    }
}
