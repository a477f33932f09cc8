/*
 * Edits application-wide settings by listing phone regions as sorted labels and storing the chosen
 * label's ISO code in ApplicationSettings.DefaultPhoneRegion. Closing the window saves the
 * settings and navigates the overlay region to an empty view.
 */
using Prism.Regions;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.Extensions;

namespace Melvimex.Synctool.App.ViewModels;

internal class ApplicationSettingsViewModel : ViewModelBase
{
    private readonly IRegionManager _regionManager;
    private DelegateCommand? _closeCommand;
    private bool _showAdvanced;
    private DelegateCommand? _showAdvancedCommand;
    /// <summary>
    /// Maps display labels of the form "name (countryCode)" to ISO region codes; ToDictionary
    /// throws if two regions produce the same label.
    /// </summary>
    private readonly Dictionary<string, string> _mapping;
    private string? _defaultRegion;

    public string? DefaultRegion
    {
        get => _defaultRegion;
        set
        {
            SetProperty(ref _defaultRegion, value);
            // If the label lookup returns null, the region stored before stays in place.
            ApplicationSettings.DefaultPhoneRegion = _mapping.Get(value!) ?? ApplicationSettings.DefaultPhoneRegion;
        }

    }

    public List<string> DefaultRegionOptions => _mapping.Keys.OrderBy(x => x).ToList();

    public DelegateCommand CloseCommand => _closeCommand ??= new DelegateCommand(CloseWindow);

    public bool ShowAdvanced
    {
        get => _showAdvanced;
        set => SetProperty(ref _showAdvanced, value);
    }

    public DelegateCommand ShowAdvancedCommand => _showAdvancedCommand ??= new DelegateCommand(() => ShowAdvanced = true);

    public ApplicationSettingsViewModel(IRegionManager regionManager)
    {
        _regionManager = regionManager;
        _mapping = PhoneNumber.Regions.ToDictionary(s => $"{s.name} ({s.countryCode})", r => r.isoCode);
        // Reverse lookup from the stored code to its label; with no match, the default pair gives
        // a null label.
        DefaultRegion = _mapping.FirstOrDefault(kv => kv.Value == ApplicationSettings.DefaultPhoneRegion).Key;
    }

    private void CloseWindow()
    {
        _appSettingsService.SaveSettings();
        _regionManager.RequestNavigate("MainOverlay", "Empty");
    }
}
