/*
 * Keeps one shared WebSocketSharp connection to the configured websocket URL and subscribes every
 * registered account on it. A connection is opened by UpdateWebSocket, which obtains a token
 * through an API POST for a logged-in account, then connects, pings, and subscribes the other
 * requested accounts. Reconnects are scheduled with delays and a squared backoff, and a retry cap
 * limits them. A randomized ping timer keeps the link alive or triggers reconnection. Incoming
 * TriggerPoll messages are routed by conversation id to the callbacks registered for that
 * conversation. _collectionLock guards the account and callback collections, and _webSocketLock
 * serializes connection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;

using Melvimex.Accounts;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Common.Utils;
using Melvimex.Configuration;
using Melvimex.Core.Config;
using Melvimex.Core.Http.Service.Contracts;
using Melvimex.Core.Time.Extensions;
using Melvimex.Internal.Models.Interfaces;
using Melvimex.Communication.Api;
using Melvimex.Communication;

namespace Melvimex.Internal.Models
{
    /// <summary>
    /// MelvimexWebSocket internally maintains the websocket connection usage and reuse 
    /// and has no other independent business logic.
    /// </summary>
    public class MelvimexWebSocket : IMelvimexWebSocket
    {
        /// <summary>
        /// Guards _conversationCallbacks, _requestedAccounts and _connectedAccounts.
        /// </summary>
        private readonly object _collectionLock;
        /// <summary>
        /// Accounts already sent a Subscribe (or used for the token POST) on the current socket;
        /// cleared when a new socket is created.
        /// </summary>
        private readonly HashSet<IAccount> _connectedAccounts;
        private readonly Dictionary<string, HashSet<IMelvimexIncomingConversation>> _conversationCallbacks;
        /// <summary>
        /// Every account that has registered for updates; ConnectAllAccounts subscribes the keys
        /// missing from _connectedAccounts.
        /// </summary>
        private readonly Dictionary<IAccount, DateTimeOffset> _requestedAccounts;
        private readonly SimpleAsyncLock _webSocketLock;

        private DateTimeOffset _lastReconnect;
        /// <summary>
        /// Incremented on each successful token POST and reset to zero by any received message;
        /// UpdateWebSocket stops once it exceeds the configured maximum.
        /// </summary>
        private int _retryWebsocketConnect;

        private WebSocket _webSocket;

        private Timer _webSocketPingTimer;

        private bool closed;

        public bool HasWebSocket
        {
            get
            {
                // Uses a plain monitor on the lock object, which is separate from acquiring the
                // async lock through Lock().
                lock (_webSocketLock)
                    if (_webSocket != null)
                        return _webSocket.IsAlive;
                return false;
            }
        }

        public MelvimexWebSocket()
        {
            _collectionLock = new object();
            _conversationCallbacks = new Dictionary<string, HashSet<IMelvimexIncomingConversation>>();
            _requestedAccounts = new Dictionary<IAccount, DateTimeOffset>();
            _connectedAccounts = new HashSet<IAccount>();
            _webSocketLock = new SimpleAsyncLock();
            _retryWebsocketConnect = 0;
            closed = false;
            _lastReconnect = DateTimeOffset.MinValue;
        }

        public void Dispose()
        {
            closed = true;
            if (_webSocketPingTimer != null)
            {
                _webSocketPingTimer.Dispose();
                _webSocketPingTimer = null;
            }
            // Waits at most 100 ms for the async lock before closing the socket.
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
            // The first due time and the period both come from WebsocketPingPeriod passed through
            // Randomize(0.25).
            _webSocketPingTimer = new Timer(
                WebsocketPingTimer_Elapsed,
                null,
                Resources.WebsocketPingPeriod.Randomize(0.25),
                Resources.WebsocketPingPeriod.Randomize(0.25));
        }

        public void RegisterForConversationUpdates(IAccount account, IEnumerable<string> conversationIds, IMelvimexIncomingConversation callback)
        {
            // Each conversation id gets its own callback set, and the same callback is kept once
            // per id because HashSet ignores duplicates.
            lock (_collectionLock)
            {
                foreach (var cId in conversationIds)
                {
                    if (!_conversationCallbacks.ContainsKey(cId))
                        _conversationCallbacks.Add(cId, new HashSet<IMelvimexIncomingConversation>());
                    _conversationCallbacks[cId].Add(callback);
                }
                _requestedAccounts[account] = DateTimeOffset.Now;
            }
            // Called outside the collection lock; if no live socket exists, this schedules a
            // short-wait reconnect.
            AddAccountToWebsocket(account);
        }

        public void UnsubscribeAccount(IAccount account)
        {
            lock (_collectionLock)
            {
                // Sends Unsubscribe only when the socket is alive, the account is logged out, has
                // a non-blank id, and is currently subscribed.
                if ((_webSocket?.IsAlive ?? false) &&
                    account != null &&
                    !account.IsLoggedIn &&
                    !string.IsNullOrWhiteSpace(account.AccountId) &&
                    _connectedAccounts.Contains(account))
                {
                    _webSocket.SendAsync("{\"type\": \"Unsubscribe\", \"accountUuid\": \"" + account.AccountId + "\"}", null);
                    _connectedAccounts.Remove(account);
                }
            }
        }

        private static void RunAndForget(Func<Task> work) => MelvimexCore.Get<ITaskScheduler>().RunAndForget(work);

        private void AddAccountToWebsocket(IAccount account)
        {
            try
            {
                // Subscribes with the account's access token only when it is logged in and not
                // already subscribed; a dead socket schedules a short-wait reconnect, and any
                // exception schedules a normal-wait reconnect.
                if (_webSocket != null && _webSocket.IsAlive)
                {
                    if (account != null && account.IsLoggedIn && !_connectedAccounts.Contains(account))
                    {
                        MelvimexCore.Get<ILogger>().LogMessage($">> ADD WS ACCOUNT: {account.EmailAddress.Canonical}");
                        _webSocket.SendAsync("{\"type\": \"Subscribe\", \"accountToken\": \"" + account.AccessToken.Value + "\"}", null);

                        lock (_collectionLock)
                        {
                            _connectedAccounts.Add(account);
                        }
                    }
                }
                else
                {
                    ReConnect(true);
                }
            }
            catch
            {
                ReConnect();
            }
        }

        private void ConnectAllAccounts()
        {
            // The zero timeout means the method gives up at once if the async lock cannot be
            // taken.
            if (_webSocket != null && _webSocket.IsAlive)
            {
                using SimpleAsyncLock.UnLocker lck = _webSocketLock.Lock(TimeSpan.FromSeconds(0));

                if (!lck.HasLock) return;

                var accountsToAdd = new HashSet<IAccount>();

                lock (_collectionLock)
                {
                    var shouldBeConnectedAccounts = _requestedAccounts.Select(p => p.Key).ToHashSet();
                    // The accounts to add are the requested accounts minus the subscribed ones,
                    // computed under the collection lock; the Subscribe calls happen after the
                    // lock is released.
                    accountsToAdd = shouldBeConnectedAccounts.Except(_connectedAccounts).ToHashSet();
                }

                foreach (var a in accountsToAdd)
                    AddAccountToWebsocket(a);
            }
        }

        /// <summary>
        /// Prefers a logged-in account without a delegate; otherwise it takes the delegate of a
        /// delegated account, provided that delegate is logged in and has no delegate itself.
        /// </summary>
        private IAccount GetConnectedAccount()
        {
            lock (_collectionLock)
            {
                IAccount connectedAccount = _requestedAccounts.Keys
                    .FirstOrDefault(a => !a.HasDelegate && a.IsLoggedIn);

                if (connectedAccount == null)
                    connectedAccount = _requestedAccounts.Keys
                    .Where(a => a.HasDelegate)
                    .Select(a => a.Delegate)
                    .FirstOrDefault(a => !a.HasDelegate && a.IsLoggedIn);

                return connectedAccount;
            }
        }

        private void PollTrigger(string conversationId)
        {
            if (string.IsNullOrWhiteSpace(conversationId)) return;

            var callbacks = new HashSet<IMelvimexIncomingConversation>();

            lock (_collectionLock)
            {
                // Only the set reference is taken under the lock, and the callbacks run outside
                // it.
                if (_conversationCallbacks.ContainsKey(conversationId))
                    callbacks = _conversationCallbacks[conversationId];
            }

            foreach (var callback in callbacks)
            {
                callback.PollTrigger(conversationId);
            }
        }

        private void ReConnect(bool now = false)
        {
            // Passing now selects the short wait; the delay is passed through RandomizeHigher(6),
            // and then UpdateWebSocket runs fire-and-forget.
            TimeSpan afterAWhile = now ? Resources.WebsocketReconnectShortWait : Resources.WebsocketReconnectWait;

            TimerUtils.DelayedStart(afterAWhile.RandomizeHigher(6), () =>
            {
                RunAndForget(() => UpdateWebSocket());
            });
        }

        private async Task UpdateWebSocket()
        {
            using SimpleAsyncLock.UnLocker lck = _webSocketLock.Lock(TimeSpan.FromSeconds(0));
            try
            {
                // With no eligible account, any existing socket is closed and dropped, and no
                // reconnect is attempted.
                IAccount account = GetConnectedAccount();
                if (account == null)
                {
                    if (_webSocket != null)
                    {
                        _webSocket.Close();
                        _webSocket.Log.Output = null;
                        _webSocket = null;
                    }
                    return;
                }

                var websocketUrl = SystemConfigurationFacade.CurrentValue.MelvimexWebSocket;

                // The method bails out if disposed, if the async lock is held elsewhere, if a live
                // socket already points at the configured URL, or if retries exceed the configured
                // maximum.
                if (closed ||
                    !lck.HasLock ||
                    (_webSocket != null && _webSocket.IsAlive &&
                     _webSocket.Url != null && _webSocket.Url.OriginalString != null && _webSocket.Url.OriginalString.StartsWith(websocketUrl)) ||
                    _retryWebsocketConnect > SystemConfigurationFacade.CurrentValue.MelvimexWebSocketMaxRetry)
                    return;

                if (_webSocket != null)
                {
                    _webSocket.Close();
                    _webSocket.Log.Output = null;
                    _webSocket = null;
                }
                // The scheme is stripped from the API address, and the websocket URL must contain
                // that host, otherwise no connection is made.
                var host = SystemConfigurationFacade.CurrentValue.MelvimexApi.Replace("https://", "").Replace("http://", "");
                if (!websocketUrl.Contains(host))
                    return;

                // The backoff is min(FailedReconnectWait × retries², MaxReconnectWait). Example:
                // with a 10 s base and 3 retries it is 90 s; if the last attempt was 40 s ago, the
                // method logs about 50 s and returns.
                TimeSpan tooSoon = DateTimeOffset.Now - _lastReconnect;
                TimeSpan waitLonger = TimeSpan.FromSeconds(
                    Math.Min((Resources.WebsocketFailedReconnectWait.TotalSeconds * (_retryWebsocketConnect * _retryWebsocketConnect)),
                        Resources.WebsocketMaxReconnectWait.TotalSeconds)
                );
                if (waitLonger > tooSoon)
                {
                    MelvimexCore.Get<ILogger>().LogMessage($">> Wait a bit before CALL WS POST: {waitLonger - tooSoon}");
                    return;
                }

                _lastReconnect = DateTimeOffset.Now;

                MelvimexCore.Get<ILogger>().LogMessage($">> CALL WS POST");

                var wsResponse = await MelvimexCore.Get<IApiService>().Request(apiClient => apiClient.Ws.Post(), account);

                if (wsResponse.HasOKContent())
                {
                    MelvimexCore.Get<ILogger>().LogMessage($">> CALL WS CONNECT");

                    // Counted before connecting, so connections that never deliver a message still
                    // advance toward the retry cap.
                    _retryWebsocketConnect++;
                    lock (_collectionLock)
                    {
                        // The new socket starts with only the token's account marked subscribed.
                        _connectedAccounts.Clear();
                        _connectedAccounts.Add(account);
                    }

                    var token = wsResponse.ContentOK.Token;

                    // The token is appended directly to the configured websocket URL.
                    _webSocket = new WebSocket(websocketUrl + token);
                    _webSocket.Log.Output = LogWebsocketOutput;
                    // Restricts TLS to 1.2, using the URL's host for certificate validation.
                    _webSocket.SslConfiguration = new WebSocketSharp.Net.ClientSslConfiguration(_webSocket.Url.DnsSafeHost)
                        { EnabledSslProtocols = SslProtocols.Tls12 };
                    _webSocket.UserAgent = SystemConfigurationManager.Instance.Get().MelvimexSocketUserAgent;

                    _webSocket.OnError += WebSocket_OnError;
                    _webSocket.OnClose += WebSocket_OnClose;
                    _webSocket.OnMessage += WebSocket_OnMessage;
                    _webSocket.Connect();

                    if (_webSocket.IsAlive)
                    {
                        try
                        {
                            // An immediate ping; a failure is only logged, and subscribing the
                            // other accounts continues.
                            _webSocket.Send("{\"type\": \"Ping\"}");
                        }
                        catch (Exception x)
                        {
                            MelvimexCore.Get<ILogger>().LogException(x, ELogLevel.Error, account);
                        }

                        ConnectAllAccounts();
                    }
                }
            }
            catch (Exception x)
            {
                // Any failure is logged, and no reconnect is scheduled from here.
                MelvimexCore.Get<ILogger>().LogException(x, ELogLevel.Error, GetConnectedAccount());
            }
        }

        private void WebSocket_OnClose(object sender, CloseEventArgs e)
        {
            // Each close schedules a normal-wait reconnect.
            ReConnect();
        }

        private void WebSocket_OnError(object sender, WebSocketSharp.ErrorEventArgs e)
        {
            if (SystemConfigurationFacade.CurrentValue.EnableWebsocketLogging)
                MelvimexCore.Get<ILogger>().LogMessage("WebSocket error: " + e.Message, ELogLevel.Warning);
        }

        private void WebSocket_OnMessage(object sender, MessageEventArgs e)
        {
            // message received! anyway connection is up
            _retryWebsocketConnect = 0;

            // The conversation id is pulled with a regex instead of parsing the JSON, and messages
            // without a match are ignored.
            if (e.Data != null &&
                e.Data.Contains("TriggerPoll")) // {"type":"TriggerPoll",...,"data":{..."conversationUuid":"<uuid>",...} }
            {
                Regex regex = new Regex("conversationUuid\":\"([^\"]+)\"");
                Match match = regex.Match(e.Data);
                if (match.Success)
                {
                    PollTrigger(match.Groups[1].Value);
                }
            }
        }

        private void LogWebsocketOutput(LogData data, string path)
        {
            if (!SystemConfigurationFacade.CurrentValue.EnableWebsocketLogging)
                return;

            if (data != null)
                MelvimexCore.Get<ILogger>().LogMessage("websocket: " + data.Message, ELogLevel.Warning);
        }

        private void WebsocketPingTimer_Elapsed(object state)
        {
            try
            {
                // On each tick a live socket is pinged and any missing accounts are subscribed; a
                // dead or null socket, or an exception, schedules a reconnect.
                if (_webSocket != null && _webSocket.IsAlive)
                {
                    _webSocket.SendAsync("{\"type\": \"Ping\"}", null);
                    ConnectAllAccounts();
                }
                else
                {
                    ReConnect();
                }
            }
            catch
            {
                ReConnect();
            }
        }
    }
}
