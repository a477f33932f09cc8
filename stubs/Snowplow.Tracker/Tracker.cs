// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Snowplow.Tracker.Emitters;
using Snowplow.Tracker.Logging;
using Snowplow.Tracker.Models;
using Snowplow.Tracker.Models.Contexts;
using Snowplow.Tracker.Models.Events;

namespace Snowplow.Tracker
{
    /// <summary>
    /// The process-wide tracker. Start wires the emitter, subject and session; Track turns an event
    /// into a payload (tracker, subject, event fields, custom, desktop and session contexts) and hands
    /// it to the emitter, which sends it to the collector.
    /// </summary>
    public class Tracker
    {
        public static Tracker Instance { get; } = new Tracker();

        private readonly object _lock = new object();
        private AsyncEmitter _emitter;
        private Subject _subject;
        private ClientSession _clientSession;
        private string _trackerNamespace;
        private string _appId;
        private bool _encodeBase64;
        private bool _synchronous;
        private Func<DesktopContext> _desktopContextDelegate;
        private Func<IContext> _mobileContextDelegate;
        private Func<IContext> _geoLocationContextDelegate;
        private ILogger _logger;

        public bool Started { get; private set; }

        /// <param name="synchronous">When false, Track hands the event to the emitter on a pool thread instead of the caller's.</param>
        public void Start(AsyncEmitter emitter, Subject subject = null, ClientSession clientSession = null, string trackerNamespace = null, string appId = null,
            bool encodeBase64 = true, bool synchronous = true, Func<DesktopContext> desktopContextDelegate = null, Func<IContext> mobileContextDelegate = null,
            Func<IContext> geoLocationContextDelegate = null, ILogger l = null)
        {
            lock (_lock)
            {
                if (Started)
                    throw new InvalidOperationException("The tracker is already started");
                _emitter = emitter;
                _subject = subject ?? new Subject();
                _clientSession = clientSession;
                _trackerNamespace = trackerNamespace;
                _appId = appId;
                _encodeBase64 = encodeBase64;
                _synchronous = synchronous;
                _desktopContextDelegate = desktopContextDelegate;
                _mobileContextDelegate = mobileContextDelegate;
                _geoLocationContextDelegate = geoLocationContextDelegate;
                _logger = l;
                _emitter.Start();
                Started = true;
                _logger?.Info("Tracker started");
            }
        }

        /// <summary>Sends the queued events now; does nothing while the tracker is not started.</summary>
        public Tracker Flush()
        {
            if (Started)
                _emitter.Flush();
            return this;
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (!Started)
                    return;
                _emitter.Stop();
                Started = false;
                _logger?.Info("Tracker stopped");
            }
        }

        public Tracker SetUserId(string userId)
        {
            EnsureStarted();
            _subject.SetUserId(userId);
            return this;
        }

        public void Track(IEvent newEvent, Subject eventSubject = null)
        {
            EnsureStarted();
            var payload = BuildPayload(newEvent, eventSubject);
            if (_synchronous)
                _emitter.Input(payload);
            else
                System.Threading.Tasks.Task.Run(() => _emitter.Input(payload));
        }

        private Dictionary<string, string> BuildPayload(IEvent newEvent, Subject eventSubject)
        {
            var eventId = Guid.NewGuid().ToString();
            var payload = new Dictionary<string, string>
            {
                ["eid"] = eventId,
                ["dtm"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(),
                ["tv"] = Constants.TRACKER_VERSION,
                ["tna"] = _trackerNamespace,
                ["aid"] = _appId
            };
            foreach (var field in (eventSubject ?? _subject).Fields)
                payload[field.Key] = field.Value;

            foreach (var field in newEvent.GetPayloadFields())
            {
                if (field.Value is SelfDescribingJson json)
                    AddJson(payload, "ue_pr", "ue_px", json);
                else
                    payload[field.Key] = field.Value?.ToString();
            }

            var contexts = new List<SelfDescribingJson>();
            foreach (var context in newEvent.GetContexts())
            {
                if (context != null)
                    contexts.Add(context.GetJson());
            }
            if (_desktopContextDelegate != null)
                contexts.Add(_desktopContextDelegate().GetJson());
            if (_mobileContextDelegate != null)
                contexts.Add(_mobileContextDelegate().GetJson());
            if (_geoLocationContextDelegate != null)
                contexts.Add(_geoLocationContextDelegate().GetJson());
            if (_clientSession != null)
                contexts.Add(_clientSession.GetSessionContext(eventId));
            if (contexts.Count > 0)
            {
                var data = new JArray();
                foreach (var context in contexts)
                    data.Add(context.ToJObject());
                AddJson(payload, "co", "cx", new SelfDescribingJson(Constants.SCHEMA_CONTEXTS, data));
            }
            return payload;
        }

        private void AddJson(Dictionary<string, string> payload, string plainKey, string encodedKey, SelfDescribingJson json)
        {
            var text = json.ToString();
            if (_encodeBase64)
                payload[encodedKey] = Convert.ToBase64String(Encoding.UTF8.GetBytes(text)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            else
                payload[plainKey] = text;
        }

        private void EnsureStarted()
        {
            if (!Started)
                throw new InvalidOperationException("The tracker is not started");
        }
    }
}
