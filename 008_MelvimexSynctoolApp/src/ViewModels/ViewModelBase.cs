/*
 * Base view model that resolves the app settings service from the container and exposes its
 * settings as ApplicationSettings. It subscribes to AppSettingsChangedEvent and raises a change on
 * ApplicationSettings each time the event is published, so bindings refresh after SaveSettings.
 * KeepAlive is false, so Prism regions drop these views when navigating away. The container must
 * be ready before any derived view model is built.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.App.ViewModels
{
    class ViewModelBase : BindableBase, IRegionMemberLifetime
    {
        public bool KeepAlive => false;

        public ApplicationSettings ApplicationSettings { get; set; }

        protected readonly IAppSettingsService _appSettingsService;

        protected ViewModelBase()
        {
            _appSettingsService = ContainerLocator.Container.Resolve<IAppSettingsService>();
            ApplicationSettings = _appSettingsService.Settings;

            var eventAggregator = ContainerLocator.Container.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<AppSettingsChangedEvent>().Subscribe(_ => RaisePropertyChanged(nameof(ApplicationSettings)));
        }
    }
}
