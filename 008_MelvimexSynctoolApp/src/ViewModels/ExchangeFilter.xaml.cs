/*
 * Exchange filter page model that adds only an initially empty list of field names to the shared
 * source page behaviour.
 */
using System.Collections.ObjectModel;
using Melvimex.Synctool.App.Services.Interfaces;

namespace Melvimex.Synctool.App.ViewModels
{
    internal class ExchangeFilterViewModel : SourceViewModelBase
    {
        public ObservableCollection<string> FieldOptions { get; private set; } = new ObservableCollection<string>();

        public ExchangeFilterViewModel(ISyncSettingService settingService) : base(settingService)
        {
        }
    }
}
