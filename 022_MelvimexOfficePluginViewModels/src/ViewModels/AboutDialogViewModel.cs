/*
 * Backs the about dialog. On construction it synchronously asks the plugin caller whether an
 * update exists, then fetches three version strings from the API client factory, and publishes
 * both results through observable properties that notify the view. Labels are looked up in the
 * resource provider each time they are read. Of the three commands, two pass the terms URL or the
 * configured website URL to the process loader, and the third opens the general settings dialog.
 * The update check runs before the version fetch, so a connection failure caught during the
 * version fetch overwrites the update status with NoConnection.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Melvimex.Configuration;
using Melvimex.Legacy;
using Melvimex.OfficePlugin.Legacy;
using Melvimex.OfficePlugin.ViewModels.Models;
using Melvimex.OfficePlugin.ViewModels.Services;

namespace Melvimex.OfficePlugin.ViewModels.ViewModels;

public partial class AboutDialogViewModel : ObservableObject
{
    #region Services and dependencies

    private readonly IProcessLoader _processLoader;
    private readonly IApiClientFactoryFacade _apiClientFactoryFacade;
    private readonly IPluginCallerFacade _pluginCallerFacade;
    private readonly IResourceProviderFacade _resourceProviderFacade;
    private readonly IUIControllerFacade _melvimexControllerFacade;
    /// <summary>
    /// Read through CurrentValue on each access, so a changed website setting takes effect without
    /// recreating the view model.
    /// </summary>
    private readonly IOptionsMonitor<SystemConfiguration> _systemConfig;
    private readonly ILogger<AboutDialogViewModel> _logger;
    
    #endregion

    #region State properties

    /// <summary>
    /// The toolkit generates public Status, PluginApiVersion, BackendVersion and BackendApiVersion
    /// properties that raise change notifications. The version strings stay null until their fetch
    /// succeeds.
    /// </summary>
    [ObservableProperty] private UpdateStatusType _status;
    [ObservableProperty] private string? _pluginApiVersion;
    [ObservableProperty] private string? _backendVersion;
    [ObservableProperty] private string? _backendApiVersion;

    #endregion
    
    #region Labels

    /// <summary>
    /// Each label is fetched from the resource provider on every get and is not cached.
    /// </summary>
    public string Description => _resourceProviderFacade.GetString("melvimexAboutDialogDescription_Caption");
    public string UpdateChecking => _resourceProviderFacade.GetString("melvimexAboutDialogUpdatesChecking_Caption");
    public string UpToDate => _resourceProviderFacade.GetString("melvimexAboutDialogUpdatesUpToDate_Caption");
    public string NewVersion => _resourceProviderFacade.GetString("melvimexAboutDialogUpdatesNewVersion_Caption");
    public string UpdateNow => _resourceProviderFacade.GetString("melvimexAboutDialogUpdatesUpdateNow_Caption");
    public string CannotUpdate => _resourceProviderFacade.GetString("melvimexAboutDialogUpdatesCannotUpdate_Caption");
    public string NoConnection => _resourceProviderFacade.GetString("melvimexNotificationNoConnection_Text");
    public string PluginApiLabel => _resourceProviderFacade.GetString("melvimexAboutDialogPluginApi_Text");
    public string BackendVersionLabel => _resourceProviderFacade.GetString("melvimexAboutDialogBackendVersion_Text");
    public string BackendApiLabel => _resourceProviderFacade.GetString("melvimexAboutDialogBackendApi_Text");
    public string VersionLabel => _resourceProviderFacade.GetString("melvimexAboutDialogVersion_Text");
    public string WebsiteLabel => _resourceProviderFacade.GetString("melvimexAboutDialogMelvimexWebsite_Caption");
    public string TermsAndConditionsLabel => _resourceProviderFacade.GetString("melvimexAboutDialogMelvimexTermsAndConditions_Caption");
    public string CloseButtonLabel => _resourceProviderFacade.GetString("melvimexDialogClose_Caption");

    #endregion
    
    #region Outputs

    public static string MelvimexTermsAndConditionsUrl => ViewModelsConstants.TermsAndCondition;
    public string MelvimexWebsiteUrl => _systemConfig.CurrentValue.MelvimexWebsite;
    /// <summary>
    /// Reads the file version of the assembly holding this code on every access. The null-forgiving
    /// operator only silences the compiler, so a missing file version still yields null.
    /// </summary>
    public static string Version => FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion!;

    #endregion

    #region Commands

    public ICommand ShowTermsAndConditionsCommand { get; }
    public ICommand OpenMelvimexWebsiteCommand { get; }
    public ICommand OpenSettingsDialogCommand { get; }

    #endregion

    public AboutDialogViewModel(IProcessLoader processLoader,
                                IApiClientFactoryFacade apiClientFactoryFacade,
                                IPluginCallerFacade pluginCallerFacade,
                                IResourceProviderFacade resourceProviderFacade,
                                IUIControllerFacade melvimexControllerFacade,
                                IOptionsMonitor<SystemConfiguration> systemConfig,
                                ILogger<AboutDialogViewModel> logger)
    {
        _processLoader = processLoader;
        _apiClientFactoryFacade = apiClientFactoryFacade;
        _pluginCallerFacade = pluginCallerFacade;
        _resourceProviderFacade = resourceProviderFacade;
        _melvimexControllerFacade = melvimexControllerFacade;
        _systemConfig = systemConfig;
        _logger = logger;

        // Relay commands built without a can-execute predicate, so each of them can always
        // execute.
        ShowTermsAndConditionsCommand = new RelayCommand(ShowTermsAndConditions);
        OpenMelvimexWebsiteCommand = new RelayCommand(OpenMelvimexWebsite);
        OpenSettingsDialogCommand = new RelayCommand(OpenSettingsDialog);
        
        // Order matters: GetVersion runs second, so its NoConnection status replaces whatever
        // CheckForUpdates set. Both calls block the constructor, and therefore the creation of the
        // dialog, until they return.
        CheckForUpdates();
        GetVersion();
    }

    private void ShowTermsAndConditions()
    {
        _processLoader.Start(MelvimexTermsAndConditionsUrl);
    }

    private void OpenMelvimexWebsite()
    {
        _processLoader.Start(MelvimexWebsiteUrl);
    }

    private void OpenSettingsDialog()
    {
        _melvimexControllerFacade.ShowGeneralSettingsDialog();
    }

    private void CheckForUpdates()
    {
        // Raises a change notification for Checking before the blocking call below.
        Status = UpdateStatusType.Checking;

        var updateAvailable = _pluginCallerFacade.CheckForUpdates();

        // Maps the nullable result: null gives CannotUpdate, true gives NewVersion, and false
        // gives UpToDate.
        Status = updateAvailable is null ? UpdateStatusType.CannotUpdate :
                 updateAvailable is true ? UpdateStatusType.NewVersion :
                                           UpdateStatusType.UpToDate;
    }

    private void GetVersion()
    {
        try
        {
            // The three fetches run in order. If the second one throws, PluginApiVersion keeps its
            // value and the other two stay null.
            PluginApiVersion = _apiClientFactoryFacade.GetPluginApiVersion();
            BackendVersion = _apiClientFactoryFacade.GetBackendVersion();
            BackendApiVersion = _apiClientFactoryFacade.GetBackendApiVersion();
        }
        catch (HttpRequestException exception)
        {
            // Only a WebException wrapped in the HTTP error counts as a lost connection. Any other
            // HTTP failure is swallowed without logging and leaves Status as the update check set
            // it.
            if (exception.InnerException is WebException)
            {
                Status = UpdateStatusType.NoConnection;
            }
        }
        catch (Exception exception)
        {
            // Any non-HTTP failure is logged at information level with its message only, and any
            // versions already fetched are kept.
            _logger.LogInformation(exception.Message);
        }
    }
}
