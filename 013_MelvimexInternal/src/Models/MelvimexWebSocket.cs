/*
 * Keeps one websocket to the server, subscribes logged-in accounts to it, and passes TriggerPoll
 * messages to the callbacks registered for each conversation id. RegisterForConversationUpdates
 * records callbacks and the account, then either subscribes at once or schedules ReConnect.
 * ReConnect waits a randomized delay and runs UpdateWebSocket in the background. UpdateWebSocket
 * picks an account, gets a token through the API, opens the socket and then subscribes the other
 * pending accounts through ConnectAllAccounts. Initialize starts a ping timer that pings a live
 * socket or schedules a reconnect. _collectionLock guards the collections, and _webSocketLock,
 * taken with a zero timeout, makes concurrent connect attempts give up.
 */
using Melvimex.Common.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Threading.Tasks;

using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

using WebSocketSharp;
using WebSocketSharp.Net;

using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Utils;
using Melvimex.Communication;
using Melvimex.Communication.Api.Resources.Ws;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Time.Extensions;
using Melvimex.Http;
using Melvimex.Internal.Models.Interfaces;

namespace Melvimex.Internal.Models
{
	public class MelvimexWebSocket : IMelvimexWebSocket
	{
		private readonly object _collectionLock;
		private readonly HashSet<IAccount> _connectedAccounts;
		private readonly Dictionary<string, HashSet<IMelvimexIncomingConversation>> _conversationCallbacks;
		/// <summary>
		/// Every account ever registered, mapped to the time of its last registration; only the
		/// keys are read, and entries are never removed.
		/// </summary>
		private readonly Dictionary<IAccount, DateTimeOffset> _requestedAccounts;
		private readonly SimpleAsyncLock _webSocketLock;
		private DateTimeOffset _lastReconnect;
		/// <summary>
		/// Counts successful token requests since the last received message, and is squared in the
		/// back-off inside UpdateWebSocket.
		/// </summary>
		private int _retryWebsocketConnect;
		private WebSocket _webSocket;
		private System.Threading.Timer _webSocketPingTimer;
		/// <summary>
		/// Set only by Dispose; UpdateWebSocket checks it so that it does not open a new socket
		/// after disposal.
		/// </summary>
		private bool closed;

		public MelvimexWebSocket()
		{
			_collectionLock = new object();
			_conversationCallbacks = new Dictionary<string, HashSet<IMelvimexIncomingConversation>>();
			_requestedAccounts = new Dictionary<IAccount, DateTimeOffset>();
			_connectedAccounts = new HashSet<IAccount>();
			_webSocketLock = new SimpleAsyncLock();
			_retryWebsocketConnect = 0;
			closed = false;
			this._lastReconnect = DateTimeOffset.MinValue;
		}

		public bool HasWebSocket
		{
			get
			{
				lock (_webSocketLock)
				{
					if (_webSocket != null)
					{
						return _webSocket.IsAlive;
					}
				}

				return false;
			}
		}

		public void Dispose()
		{
			closed = true;
			if (_webSocketPingTimer != null)
			{
				_webSocketPingTimer.Dispose();
				_webSocketPingTimer = null;
			}

			// Waits at most 100 ms for the connect lock, but the using block does not check
			// HasLock, so the socket is closed either way.
			using (_webSocketLock.Lock(TimeSpan.FromMilliseconds(100)))
			{
				if (_webSocket != null)
				{
					_webSocket.CloseAsync();
					_webSocket = null;
				}
			}
		}

		public void Initialize()
		{
			// The first delay and the repeat period are each a separately randomized version of
			// WebsocketPingPeriod.
			this._webSocketPingTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.WebsocketPingTimer_Elapsed), null, Common.Resources.WebsocketPingPeriod.Randomize(.25d), Common.Resources.WebsocketPingPeriod.Randomize(.25d));
		}

		public void RegisterForConversationUpdates(IAccount account, IEnumerable<string> conversationIds, IMelvimexIncomingConversation callback)
		{
			lock (_collectionLock)
			{
				foreach (var id in conversationIds)
				{
					if (!_conversationCallbacks.ContainsKey(id))
					{
						_conversationCallbacks.Add(id, new HashSet<IMelvimexIncomingConversation>());
					}

					// The HashSet ignores a callback that is registered twice for the same id, so
					// it is called once per trigger.
					_conversationCallbacks[id].Add(callback);
				}

				_requestedAccounts[account] = DateTimeOffset.Now;
			}

			this.AddAccountToWebsocket(account);
		}

		public void UnsubscribeAccount(IAccount account)
		{
			lock (_collectionLock)
			{
				// An account is unsubscribed only when it has logged out, has an id, is currently
				// subscribed and the socket is alive; it stays in _requestedAccounts.
				if ((_webSocket?.IsAlive ?? false) && account != null && !account.IsLoggedIn && !string.IsNullOrWhiteSpace(account.AccountId) && _connectedAccounts.Contains(account))
				{
					_webSocket.SendAsync("{\"type\": \"Unsubscribe\", \"accountUuid\": \"" + account.AccountId + "\"}", null);
					_connectedAccounts.Remove(account);
				}
			}
		}

		private static void RunAndForget(Func<Task> work)
			=> MelvimexCore.Get<ITaskScheduler>().RunAndForget(work);

		private void AddAccountToWebsocket(IAccount account)
		{
			try
			{
				if (_webSocket?.IsAlive ?? false)
				{
					if (account != null && account.IsLoggedIn && !_connectedAccounts.Contains(account))
					{
						MelvimexCore.Get<ILogger>().LogMessage(">> ADD WS ACCOUNT: " + account.EmailAddress.Canonical, ELogLevel.Info);

						_webSocket.SendAsync("{\"type\": \"Subscribe\", \"accountToken\": \"" + account.AccessToken.Value + "\"}", null);

						lock (_collectionLock)
						{
							_connectedAccounts.Add(account);
						}
					}
				}
				else
				{
					// With no live socket, a reconnect is scheduled after the short wait; that
					// connect later subscribes this account through ConnectAllAccounts.
					this.ReConnect(true);
				}
			}
			catch
			{
				// A send failure schedules a reconnect after the longer wait.
				this.ReConnect(false);
			}
		}

		private void ConnectAllAccounts()
		{
			if (_webSocket?.IsAlive ?? false)
			{
				using (var lck = _webSocketLock.Lock(TimeSpan.FromSeconds(0)))
				{
					// Another connect or subscribe pass already holds the lock, so this one
					// returns at once instead of waiting.
					if (!lck.HasLock)
					{
						return;
					}

					var accounts = new HashSet<IAccount>();
					lock (_collectionLock)
					{
						var requestedAccounts = _requestedAccounts.Select(p => p.Key).ToHashSet();
						// Only accounts that are requested but not yet subscribed are sent;
						// AddAccountToWebsocket then skips any that are logged out.
						accounts = requestedAccounts.Except(_connectedAccounts).ToHashSet();
					}

					foreach (var account in accounts)
					{
						this.AddAccountToWebsocket(account);
					}
				}
			}
		}

		private IAccount GetConnectedAccount()
		{
			lock (_collectionLock)
			{
				// A requested account that is logged in and has no delegate is preferred.
				// Otherwise it falls back to the first logged-in, non-delegating target of a
				// requested account's delegate.
				var firstAccount = _requestedAccounts.Keys.FirstOrDefault(a => !a.HasDelegate && a.IsLoggedIn)
					?? _requestedAccounts.Keys.Where(a => a.HasDelegate).Select(a => a.Delegate).FirstOrDefault(a => !a.HasDelegate && a.IsLoggedIn);

				return firstAccount;
			}
		}

		private void PollTrigger(string conversationId)
		{
			if (string.IsNullOrWhiteSpace(conversationId))
			{
				return;
			}
			var callbacks = new HashSet<IMelvimexIncomingConversation>();
			lock (_collectionLock)
			{
				if (_conversationCallbacks.ContainsKey(conversationId))
				{
					// The registered set itself is used, and callbacks run outside the lock, so a
					// callback can register without deadlocking.
					callbacks = _conversationCallbacks[conversationId];
				}
			}

			foreach (var callback in callbacks)
			{
				callback.PollTrigger(conversationId);
			}
		}

		private void ReConnect(bool now = false)
		{
			// ReConnect(true) uses WebsocketReconnectShortWait; the default uses
			// WebsocketReconnectWait.
			var interval = now ? Common.Resources.WebsocketReconnectShortWait : Common.Resources.WebsocketReconnectWait;
			TimerUtils.DelayedStart(interval.RandomizeHigher(6d), () =>
			{
				RunAndForget(() => UpdateWebSocket());
			}, MelvimexCore.Get<Microsoft.Extensions.Logging.ILogger>());
		}

		private async Task UpdateWebSocket()
		{
			using (var lck = _webSocketLock.Lock(TimeSpan.FromSeconds(0)))
			{
				try
				{
					var account = GetConnectedAccount();
					if (account == null)
					{
						// With no usable account left, any socket is torn down and nothing
						// reconnects until a later trigger.
						if (_webSocket != null)
						{
							_webSocket.Close();
							_webSocket.Log.Output = null;
							_webSocket = null;
						}

						return;
					}

					var webSocketUrl = SystemConfigurationFacade.CurrentValue.MelvimexWebSocket;
					// Skips the attempt if disposed, if the lock was not obtained, if a live
					// socket already points at the configured URL, or if the retry count is above
					// MelvimexWebSocketMaxRetry.
					if (closed || !lck.HasLock || ((_webSocket != null && _webSocket.IsAlive && (_webSocket.Url?.OriginalString?.StartsWith(webSocketUrl) ?? false)) || _retryWebsocketConnect > SystemConfigurationFacade.CurrentValue.MelvimexWebSocketMaxRetry))
					{
						return;
					}

					if (_webSocket != null)
					{
						_webSocket.Close();
						_webSocket.Log.Output = null;
						_webSocket = null;
					}

					// Only connect websocket to same api
					var api = SystemConfigurationFacade.CurrentValue.MelvimexApi.Replace("https://", "").Replace("http://", "");
					if (!webSocketUrl.Contains(api))
					{
						return;
					}

					var sinceLastReconnect = DateTimeOffset.Now - _lastReconnect;

					// The wait grows with the square of the retry count and is capped: at 3
					// retries it is nine times WebsocketFailedReconnectWait, unless
					// WebsocketMaxReconnectWait is smaller.
					var backOff = TimeSpan.FromSeconds(Math.Min(Common.Resources.WebsocketFailedReconnectWait.TotalSeconds * (_retryWebsocketConnect * _retryWebsocketConnect), Common.Resources.WebsocketMaxReconnectWait.TotalSeconds));
					if (backOff > sinceLastReconnect)
					{
						// Wait before each new try. This prevents a websocket retry loop
						MelvimexCore.Get<ILogger>().LogMessage($">> Wait a bit before CALL WS POST: {backOff - sinceLastReconnect}", ELogLevel.Info);
						return;
					}

					// The timestamp is set before the request, so a failed request still delays
					// the next attempt.
					_lastReconnect = DateTimeOffset.Now;

					MelvimexCore.Get<ILogger>().LogMessage(">> CALL WS POST", ELogLevel.Info);
					var postResponse = await MelvimexCore.Get<IApiService>().Request(apiClient => apiClient.Ws.Post(), account);
					if (postResponse.HasOKContent())
					{
						MelvimexCore.Get<ILogger>().LogMessage(">> CALL WS CONNECT", ELogLevel.Info);
						this._retryWebsocketConnect++;
						lock (_collectionLock)
						{
							// The new socket starts with only the account whose request produced
							// the token counted as subscribed; the others are added again by
							// ConnectAllAccounts.
							_connectedAccounts.Clear();
							_connectedAccounts.Add(account);
						}

						var token = postResponse.ContentOK.Token;
						// The token from the POST is appended directly to the configured URL.
						_webSocket = new WebSocket(webSocketUrl + token);
						_webSocket.Log.Output = this.LogWebsocketOutput;
						// Only TLS 1.2 is allowed, with the server name taken from the URL host.
						// The served websocket-sharp gives a ready SslConfiguration (target host from the URL)
						// that can't be replaced, so only its protocols are set.
						_webSocket.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
						// The served websocket-sharp has no way to set the User-Agent header of the handshake.
						// _webSocket.UserAgent = SystemConfigurationManager.Instance.Get().MelvimexSocketUserAgent;
						_webSocket.OnError += this.WebSocket_OnError;
						_webSocket.OnClose += this.WebSocket_OnClose;
						_webSocket.OnMessage += this.WebSocket_OnMessage;
						_webSocket.Connect();
						if (_webSocket.IsAlive)
						{
							try
							{
								_webSocket.Send("{\"type\": \"Ping\"}");
							}
							catch (Exception ex)
							{
								MelvimexCore.Get<ILogger>().LogException(ex, account: account);
							}

							this.ConnectAllAccounts();
						}
					}
				}
				catch (Exception ex)
				{
					MelvimexCore.Get<ILogger>().LogException(ex, account: GetConnectedAccount());
				}
			}
		}

		/// <summary>
		/// Each close, including one caused by a failed connect, schedules a reconnect after the
		/// longer wait.
		/// </summary>
		private void WebSocket_OnClose(object sender, CloseEventArgs e) => ReConnect();

		private void WebSocket_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
		{
			if (SystemConfigurationFacade.CurrentValue.EnableWebsocketLogging)
			{
				MelvimexCore.Get<ILogger>().LogMessage("WebSocket error: " + e.Message, Common.Types.ELogLevel.Debug);
			}
		}

		private void WebSocket_OnMessage(object sender, MessageEventArgs e)
		{
			// Any incoming message counts as proof of a working connection and resets the retry
			// counter used for back-off and the retry limit.
			this._retryWebsocketConnect = 0;
			if (e.Data?.Contains("TriggerPoll") ?? false)
			{
				// Captures the text between the quotes after conversationUuid in the JSON payload;
				// a message without it triggers nothing.
				var rg = new System.Text.RegularExpressions.Regex(@"conversationUuid\"":\""([^\""]+)\""");
				var match = rg.Match(e.Data);
				if (match.Success)
				{
					this.PollTrigger(match.Groups[1].Value);
				}
			}
		}

		private void LogWebsocketOutput(LogData data, string path)
		{
			if (SystemConfigurationFacade.CurrentValue.EnableWebsocketLogging && data != null)
			{
				MelvimexCore.Get<ILogger>().LogMessage("websocket: " + data.Message, Common.Types.ELogLevel.Debug);
			}
		}

		private void WebsocketPingTimer_Elapsed(object state)
		{
			try
			{
				if (_webSocket?.IsAlive ?? false)
				{
					_webSocket.SendAsync("{\"type\": \"Ping\"}", null);
					this.ConnectAllAccounts();
				}
				else
				{
					// A dead or missing socket on a ping tick schedules a reconnect, so the timer
					// also acts as the periodic retry.
					this.ReConnect();
				}
			}
			catch
			{
				this.ReConnect();
			}
		}
	}
}
