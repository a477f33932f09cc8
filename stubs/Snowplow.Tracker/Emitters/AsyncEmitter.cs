// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Snowplow.Tracker.Endpoints;
using Snowplow.Tracker.Logging;
using Snowplow.Tracker.Queues;

namespace Snowplow.Tracker.Emitters
{
    /// <summary>
    /// Sends queued events on a background thread, up to sendLimit per round. Events the collector
    /// accepted (2xx) or that are oversize are removed from the queue; failed ones stay for a later
    /// round. The success and failure callbacks get the number of events concerned.
    /// </summary>
    public class AsyncEmitter
    {
        private readonly SnowplowHttpCollectorEndpoint _endpoint;
        private readonly PersistentBlockingQueue _queue;
        private readonly int _sendLimit;
        private readonly int _stopPollIntervalMs;
        private readonly Action<int> _onSuccess;
        private readonly Action<int> _onFailure;
        private readonly ILogger _logger;
        private readonly object _sendLock = new object();
        private Thread _thread;
        private volatile bool _running;

        public AsyncEmitter(SnowplowHttpCollectorEndpoint endpoint, PersistentBlockingQueue queue, int sendLimit = 100, int stopPollIntervalMs = 300,
            Action<int> sendSuccessMethod = null, Action<int> sendFailureMethod = null, ILogger l = null)
        {
            _endpoint = endpoint;
            _queue = queue;
            _sendLimit = sendLimit;
            _stopPollIntervalMs = stopPollIntervalMs;
            _onSuccess = sendSuccessMethod;
            _onFailure = sendFailureMethod;
            _logger = l;
        }

        public bool Running => _running;

        public void Input(Dictionary<string, string> payload)
        {
            _queue.Enqueue(payload);
        }

        public void Start()
        {
            if (_running)
                return;
            _running = true;
            _thread = new Thread(Loop) { IsBackground = true, Name = "Snowplow emitter" };
            _thread.Start();
        }

        public void Stop()
        {
            _running = false;
            _thread?.Join();
            _thread = null;
        }

        /// <summary>Sends what is queued now, on the calling thread, until the queue is empty or a round fails.</summary>
        public void Flush()
        {
            while (_queue.Count > 0 && SendRound(0) > 0)
            {
            }
        }

        private void Loop()
        {
            while (_running)
            {
                try
                {
                    var attempted = SendRound(_stopPollIntervalMs);
                    if (attempted < 0)
                        Thread.Sleep(_stopPollIntervalMs * 10);
                }
                catch (Exception e)
                {
                    _logger?.Error("Emitter round failed", e);
                    Thread.Sleep(_stopPollIntervalMs);
                }
            }
        }

        /// <summary>Returns the number of events sent, 0 when none were waiting, -1 when every request failed.</summary>
        private int SendRound(int waitMs)
        {
            lock (_sendLock)
            {
                var items = _queue.Peek(_sendLimit, waitMs);
                if (items.Count == 0)
                    return 0;
                var sent = new List<string>();
                var failed = 0;
                foreach (var result in _endpoint.Send(items))
                {
                    var status = result.StatusCodeTask.Result;
                    if (result.IsOversize || (status >= 200 && status < 300))
                        sent.AddRange(result.ItemIds);
                    else
                        failed += result.ItemIds.Count;
                }
                if (sent.Count > 0)
                {
                    _queue.Remove(sent);
                    _onSuccess?.Invoke(sent.Count);
                }
                if (failed > 0)
                {
                    _logger?.Warn(failed + " event(s) could not be sent and stay queued");
                    _onFailure?.Invoke(failed);
                }
                return sent.Count > 0 ? sent.Count : -1;
            }
        }
    }
}
