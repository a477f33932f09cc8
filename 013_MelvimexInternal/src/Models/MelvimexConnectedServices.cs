/*
 * Keeps a list of connected services for an account and refills it from the backend after the
 * account receives a new access token. The constructor subscribes to the account's property
 * changes; when the token changes, is present and the feature is enabled in system configuration,
 * the handler schedules a delayed reload. GetConnectedServices replaces the list contents with the
 * backend's items and logs any failure as a warning.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Model;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Base;
using Melvimex.Communication.Api.Resources.ConnectedServices.Organization;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Organization.Model;
using Melvimex.Core.Organization.Model.Contracts;
using Melvimex.Core.Time.Extensions;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
  /// <inheritdoc />
  public class MelvimexConnectedServices : MelvimexBase, IMelvimexConnectedServices
  {
    private readonly IMelvimexAccount _account;
    /// <inheritdoc />
    public List<IConnectedService> Services { get; }
    /// <inheritdoc />
    public MelvimexConnectedServices(IMelvimexAccount account)
    {
      Services = new List<IConnectedService>();
      _account = account;
      // The subscription is what drives every reload; nothing else here calls
      // GetConnectedServices.
      _account.PropertyChanged += Account_PropertyChanged;
    }

    /// <summary>
    /// Ignores all other property changes, and tokens changing to no value.
    /// </summary>
    private void Account_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.ChangedProperty != EPropertyChanged.MelvimexAccountAccessToken) 
        return;
      if(!_account.AccessToken.HasValue || !SystemConfigurationFacade.CurrentValue.EnableConnectedServices) 
        return;
      // The configured load delay is passed through RandomizeHigher before scheduling the reload.
      TimerUtils.DelayedStart(Common.Resources.ConnectedServicesDataLoadDelay.RandomizeHigher(0.25), async () =>
      {
        await GetConnectedServices();
      });
    }
    /// <summary>
    /// Retrieve the connected services from the backend.
    /// </summary>
    /// <returns></returns>
    private async Task GetConnectedServices()
    {
      // Replaces the contents of Services with the services returned by the backend.
      try
      {
        GetResponse response = await MelvimexCore.Get<IApiService>().Request(
          apiClient => apiClient.ConnectedServices.Organization.Get(), _account);
        // On a failed or empty response the previous Services contents stay as they were.
        if (!response.HasOKContent() || response.ContentOK.Items == null)
          return;
        // Cleared only after a good response, then rebuilt entry by entry from id, type and
        // display name.
        Services.Clear();
        foreach (var serviceDataEntity in response.ContentOK.Items)
        {
          Services.Add(new ConnectedService { 
            ServiceId = serviceDataEntity.Id, 
            Type = serviceDataEntity.Type,
            ServiceName = serviceDataEntity.DisplayName
          });
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and swallowed, so a failed load leaves the list unchanged or
        // partly rebuilt.
        MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Warning, _account, false, nameof (GetConnectedServices));
      }
    }
  }
}
