/*
 * Forwards log events of Information level or higher to the Melvimex API log endpoint through
 * IApiService. Each event's level is mapped to the API's level names and its message is shortened.
 * An Account property, when present, picks the token owner used for the request. Send starts the
 * request without waiting for it to finish.
 */
using System.Collections.Generic;
using System.Threading;
using Melvimex.Accounts;
using Melvimex.Api;
using Melvimex.Communication.Api;
using Melvimex.Communication.Api.Models;
using Melvimex.Communication.Api.Resources.Log;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Extensions.Logging;
using Melvimex.Http;
using LogLevel = Microsoft.Extensions.Logging.LogLevel;
using ELogLevel = Melvimex.Communication.Api.Models.ELogLevel;

namespace Melvimex.Core.Http.Service
{
  public class MelvimexApiLoggingClient : Melvimex.Api.IMelvimexApiLoggingClient, System.IDisposable
  {
    private readonly IApiService _apiService;

    private bool _disposed;

    public MelvimexApiLoggingClient(IApiService apiService)
    {
      this._apiService = apiService;
    }

    public void Send(LoggingEvent loggingEvent)
    {
      // Trace and Debug sit below Information in LogLevel, so they are dropped here.
      if (loggingEvent.LogLevel < LogLevel.Information)
      {
        return;
      }

      // Levels not listed below, such as LogLevel.None, keep this INFO default.
      ELogLevel logLevel = ELogLevel.INFO;
      switch (loggingEvent.LogLevel)
      {
        case LogLevel.Error:
          logLevel = ELogLevel.ERROR;
          break;
        case LogLevel.Critical:
          logLevel = ELogLevel.FATAL;
          break;
        case LogLevel.Information:
          logLevel = ELogLevel.INFO;
          break;
        case LogLevel.Warning:
          logLevel = ELogLevel.WARN;
          break;
      }

      // Messages longer than 254 characters are cut to their first 254, e.g. a 300-character
      // message sends characters 0 to 253; a null message stays null. The properties cast needs
      // them to be that dictionary type at runtime.
      var logRequest = new PostRequestParameter()
      {
        Message = loggingEvent.Message?.Substring(0, System.Math.Min(loggingEvent.Message.Length, 254)),
        Level = logLevel,
        Channel = "OfficePlugin",
        Context = new ContextType { AdditionalProperties = (Dictionary<string, dynamic>)loggingEvent.Properties }
      };

      // The post is cancelled if it has not finished within three seconds.
      var tokenSource = new CancellationTokenSource(System.TimeSpan.FromSeconds(3));

      ITokenOwner? tokenOwner = null;

      // With no Account property, or one that converts to null, the token owner stays null and
      // ApiService takes its overload that passes default(Token).
      if (loggingEvent.Properties.ContainsKey("Account"))
      {
        tokenOwner = ConvertToNonPIAccount(loggingEvent.Properties["Account"]);
      }

      // The task is not awaited, so Send returns while the post may still be running, and its
      // outcome is not observed here.
      var request = this._apiService.Request(async apiClient =>
          await apiClient.Log.Post(logRequest, tokenSource.Token), tokenOwner);
    }

    private INonPIAccount? ConvertToNonPIAccount(object accountObj)
    {
      if (accountObj is not INonPIAccount)
      {
        // A string is wrapped in a NonPIAccount; any other value that is not already an account
        // becomes null.
        INonPIAccount? targetAccountObj = accountObj is string ? new NonPIAccount(accountObj as string) : null;
        return targetAccountObj;
      }

      return accountObj as INonPIAccount;
    }
    public void Dispose()
    {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only sets the flag; nothing else is released.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!this._disposed)
      {
        this._disposed = true;
      }
    }
  }
}
