/*
 * Edits one source's default phone region through the same label-to-ISO-code mapping as the
 * application settings, writing the chosen code straight into the shown source.
 */
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.App.ViewModels;

internal class SourceViewModel : SourceViewModelBase
{
    private readonly Dictionary<string, string> _mapping;
    private string? _defaultRegion;

    public string? DefaultRegion
    {
        get => _defaultRegion;
        set
        {
            SetProperty(ref _defaultRegion, value);
            // Source must already be set, because the setter writes into it; a null lookup keeps
            // the source's current region.
            Source!.DefaultPhoneRegion = _mapping.Get(value!) ?? Source.DefaultPhoneRegion;
        }
    }

    public List<string> DefaultRegionOptions => _mapping.Keys.OrderBy(x => x).ToList();

    public SourceViewModel(ISyncSettingService settingService) : base(settingService)
    {
        _mapping = PhoneNumber.Regions.ToDictionary(s => $"{s.name} ({s.countryCode})", r => r.isoCode);
    }

    protected override void OnSourceSet(SourceSettings? source)
    {
        // Runs after navigation has assigned Source, deriving the label from the source's stored
        // code before the base hook.
        DefaultRegion = _mapping.FirstOrDefault(kv => kv.Value == Source!.DefaultPhoneRegion).Key;
        base.OnSourceSet(source);
    }
}
