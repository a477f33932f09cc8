/*
 * Holds the source that was passed to a page through navigation, then calls an overridable hook so
 * derived pages can compute their own state from it.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels;

internal class SourceViewModelBase : SettingsViewModelBase
{
    private SourceSettings? _source;

    public SourceSettings? Source
    {
        get => _source;
        set => SetProperty(ref _source, value);
    }

    public SourceViewModelBase(ISyncSettingService settingService) : base(settingService)
    {
        // Any settings update re-raises the change notice for Source on the UI thread, so bindings
        // read it again.
        ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<SettingsUpdatedEvent>().Subscribe(_ => RaisePropertyChanged(nameof(Source)), ThreadOption.UIThread);
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Reads the "source" navigation parameter and only then runs the hook, so overrides see
        // Source already set.
        Source = navigationContext.Parameters.GetValue<SourceSettings>("source");
        OnSourceSet(Source);
    }

    protected virtual void OnSourceSet(SourceSettings? source)
    {
    }
}
