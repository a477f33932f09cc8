// Stand-in for the Snowplow tracker (Snowplow.Tracker); written from the callers, not recalled from the vendor.
using System;
using System.IO;
using System.Xml.Linq;
using Snowplow.Tracker.Logging;

namespace Snowplow.Tracker.Models
{
    /// <summary>
    /// Client-side session: a session lasts while events keep coming within the foreground timeout
    /// (seconds); after a longer pause a new session starts with the next index. The state is kept
    /// in an XML file at the save path so sessions continue across runs. The add-in runs in the
    /// foreground only, so the background timeout and the check interval play no part here: the
    /// timeout is checked when an event is tracked.
    /// </summary>
    public class ClientSession
    {
        private readonly string _savePath;
        private readonly long _foregroundTimeout;
        private readonly ILogger _logger;
        private readonly object _lock = new object();

        private string _userId;
        private string _sessionId;
        private string _previousSessionId;
        private int _sessionIndex;
        private string _firstEventId;
        private DateTime _lastAccess;

        public ClientSession(string savePath, long foregroundTimeout, long backgroundTimeout, long checkInterval, ILogger l)
        {
            _savePath = savePath;
            _foregroundTimeout = foregroundTimeout;
            _logger = l;
            Load();
        }

        /// <summary>Session context for the event with the given id; rolls the session over after the timeout.</summary>
        internal SelfDescribingJson GetSessionContext(string eventId)
        {
            lock (_lock)
            {
                var now = DateTime.UtcNow;
                if (_sessionId == null || (now - _lastAccess).TotalSeconds > _foregroundTimeout)
                {
                    _previousSessionId = _sessionId;
                    _sessionId = Guid.NewGuid().ToString();
                    _sessionIndex++;
                    _firstEventId = eventId;
                }
                _lastAccess = now;
                Save();
                return new SelfDescribingJson(Constants.SCHEMA_CLIENT_SESSION, new
                {
                    userId = _userId,
                    sessionId = _sessionId,
                    previousSessionId = _previousSessionId,
                    sessionIndex = _sessionIndex,
                    storageMechanism = "LOCAL_STORAGE",
                    firstEventId = _firstEventId
                });
            }
        }

        private void Load()
        {
            try
            {
                if (!string.IsNullOrEmpty(_savePath) && File.Exists(_savePath))
                {
                    var root = XDocument.Load(_savePath).Root;
                    _userId = (string)root.Element("userId");
                    _sessionId = (string)root.Element("sessionId");
                    _previousSessionId = (string)root.Element("previousSessionId");
                    if (_previousSessionId == "") _previousSessionId = null;
                    _sessionIndex = (int?)root.Element("sessionIndex") ?? 0;
                    _firstEventId = (string)root.Element("firstEventId");
                    _lastAccess = (DateTime?)root.Element("lastAccess") ?? DateTime.MinValue;
                }
            }
            catch (Exception e)
            {
                _logger?.Warn("Client session file could not be read, a new session starts", e);
                _sessionId = null;
            }
            _userId = _userId ?? Guid.NewGuid().ToString();
        }

        private void Save()
        {
            if (string.IsNullOrEmpty(_savePath))
                return;
            try
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(_savePath));
                Directory.CreateDirectory(dir);
                new XDocument(new XElement("ClientSession",
                    new XElement("userId", _userId),
                    new XElement("sessionId", _sessionId),
                    new XElement("previousSessionId", _previousSessionId),
                    new XElement("sessionIndex", _sessionIndex),
                    new XElement("firstEventId", _firstEventId),
                    new XElement("lastAccess", _lastAccess))).Save(_savePath);
            }
            catch (Exception e)
            {
                _logger?.Warn("Client session file could not be written", e);
            }
        }
    }
}
