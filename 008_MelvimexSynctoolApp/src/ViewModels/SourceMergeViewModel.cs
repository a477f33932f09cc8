/*
 * Flags the shown source for merging only when several sources exist and it is not the first one.
 */
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels;

internal class SourceMergeViewModel : SourceViewModelBase
{
    private bool _needsMerging;

    public bool NeedsMerging
    {
        get => _needsMerging;
        set => SetProperty(ref _needsMerging, value);
    }

    public SourceMergeViewModel(ISyncSettingService settingService) : base(settingService) { }

    protected override void OnSourceSet(SourceSettings? source)
    {
        // For example, with three sources, showing the second gives true, and showing the first
        // gives false.
        NeedsMerging = Settings.Sources.Count > 1 && source != Settings.Sources.FirstOrDefault();
    }
}
