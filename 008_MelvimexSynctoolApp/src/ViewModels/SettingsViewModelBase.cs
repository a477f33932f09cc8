/*
 * Shared base for settings pages. It takes the current sync settings from the setting service and
 * resolves a change tracker and an analytics service from the Prism container. App-wide events
 * keep its settings and validation results in step. As a Prism navigation participant, it turns
 * down navigation carrying a source that is not in the current settings. It also logs page views,
 * and page exits together with the tracker's changes since the last check.
 */
using System;
using System.Collections.Generic;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels
{
    internal abstract class SettingsViewModelBase : ViewModelBase, IConfirmNavigationRequest, INavigationAware
    {
        protected readonly ISyncAnalytics _analytics;
        protected readonly ISettingsChangeTrackerService _changeTrackerService;
        protected readonly ISyncSettingService _settingService;
        /// <summary>
        /// Keyed by a string paired with a source; it starts from the tracker's validation and is
        /// replaced whenever a validation event arrives.
        /// </summary>
        private Dictionary<Tuple<string, SourceSettings>, ValidationResult> _validatorResult;

        public SyncSettings Settings { get; set; }

        public Dictionary<Tuple<string, SourceSettings>, ValidationResult> ValidatorResult
        {
            get => _validatorResult;
            set => SetProperty(ref _validatorResult, value);
        }

        public SettingsViewModelBase(ISyncSettingService settingService)
        {
            _settingService = settingService;
            // Taken once at construction. The SettingsUpdatedEvent handler below only raises a
            // change notification; it never reassigns this from the service.
            Settings = _settingService.Current;
            _changeTrackerService = ContainerLocator.Container.Resolve<ISettingsChangeTrackerService>();
            _analytics = ContainerLocator.Container.Resolve<ISyncAnalytics>();

            _validatorResult = _changeTrackerService.Validation;

            ContainerLocator.Container.Resolve<IEventAggregator>()
                .GetEvent<SettingsUpdatedEvent>().Subscribe(_ => RaisePropertyChanged(nameof(Settings)));
            // Handled on the UI thread because the setter raises a property change that views are
            // bound to.
            ContainerLocator.Container.Resolve<IEventAggregator>()
                .GetEvent<SettingsValidationChangedEvent>()
                .Subscribe(v => ValidatorResult = v, ThreadOption.UIThread);
        }

        public void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            // Navigation without a source parameter is allowed. A source that is not among the
            // current settings' sources cancels the navigation.
            var source = navigationContext.Parameters.GetValue<SourceSettings>("source");
            if (source is null || Settings.Sources.Contains(source))
            {
                continuationCallback.Invoke(true);
            }
            else
            {
                continuationCallback.Invoke(false);
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Always true, so Prism reuses an existing instance of the page instead of creating a
            // new one.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // If any link in the chain is null, nothing is logged.
            var currentUri = navigationContext?.NavigationService?.Journal?.CurrentEntry?.Uri?.ToString();
            if (currentUri != null) _analytics?.LogPageLeft(currentUri, _changeTrackerService.ChangesSinceLastCheck());
        }

        public virtual void OnNavigatedTo(NavigationContext navigationContext)
        {
            var currentUri = navigationContext?.NavigationService?.Journal?.CurrentEntry?.Uri?.ToString();
            if (currentUri != null) _analytics?.LogPageView(currentUri);
        }

        /// <summary>
        /// Lets derived pages refresh bindings after changing values inside Settings.
        /// </summary>
        protected void RaiseSettingsUpdate()
        {
            RaisePropertyChanged(nameof(Settings));
        }
    }
}
