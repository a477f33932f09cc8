/*
 * Wraps the Snowplow library's singleton tracker behind ITracker, adding setup, storage clean-up
 * and an operating-system desktop context. SetupLogger builds an HTTP collector endpoint, a
 * LiteDB-backed persistent queue, an asynchronous emitter, a subject and a client session, then
 * starts the shared instance. The other members forward to that same instance, so its state is
 * global rather than per Tracker. The LiteDB storage is kept in _storage so ClearStorage can
 * delete its records.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using LiteDB;
using Microsoft.Extensions.Logging;
using Snowplow.Tracker;
using Snowplow.Tracker.Emitters;
using Snowplow.Tracker.Endpoints;
using Snowplow.Tracker.Logging;
using Snowplow.Tracker.Models;
using Snowplow.Tracker.Models.Adapters;
using Snowplow.Tracker.Models.Contexts;
using Snowplow.Tracker.Models.Events;
using Snowplow.Tracker.Queues;
using Snowplow.Tracker.Storage;
using Subject = Snowplow.Tracker.Models.Subject;
using DiagnosticTracker = Snowplow.Tracker.Tracker;

namespace Melvimex.Extensions.Analytics.Snowplow
{
    [ExcludeFromCodeCoverage]
    internal class Tracker : ITracker
    {
        private IStorage _storage;
        private readonly ILogger<Tracker> _logger;

        public Tracker(ILogger<Tracker> logger)
        {
            _logger = logger;
        }

        public bool Started => DiagnosticTracker.Instance.Started;

        public void SetupLogger(string apiUrl, string language, int port, bool isHttps, bool encodeBase64,
            string userAgent, string clientSessionLocation)
        {
            // The shared instance may already be started, in which case setup is skipped rather
            // than restarting it.
            if (DiagnosticTracker.Instance.Started)
            {
                return;
            }

            try
            {
                var protocol = (isHttps ? HttpProtocol.HTTPS : HttpProtocol.HTTP);
                var logger = new ConsoleLogger();
                var httpRequestManager = new SnowplowHttpCollectorEndpoint(apiUrl, protocol, port,
                    HttpMethod.POST, null, null, 40000, 40000, logger);
                // On the first setup _storage is still null, so this does nothing; on a later
                // setup it empties the previous store before a new one replaces it.
                ClearStorage();
                _storage = new LiteDBStorage(PathProvider.SnowPlowEventsDbPath);
                var eventstore = new PersistentBlockingQueue(_storage, new PayloadToJsonString());
                var emitter = new AsyncEmitter(httpRequestManager, eventstore, 100, 300, null, null, logger);
                //Set the info that is Subject specific
                var subject = new Subject()
                    .SetPlatform(Platform.Pc)
                    .SetLang(language)
                    .SetUseragent(userAgent);
                var clientSession = new ClientSession(clientSessionLocation, 600, 300, 15, null);
                // Version of the assembly that called SetupLogger, reported as the application
                // version.
                var outlookVersion = Assembly.GetCallingAssembly().GetName().Version.ToString();

                DiagnosticTracker.Instance.Start(emitter, subject, clientSession, "melvimex-office-plugin", outlookVersion, encodeBase64, true, CreateDesktopContext, null, null, logger);
            }
            catch (LiteException e) when (e.Message.Contains("database") || e.Message.Contains("format") || e.Message.Contains("invalid"))
            {
                DeleteSnowPlowDb();
                SetupLogger(apiUrl, language, port, isHttps, encodeBase64, userAgent, clientSessionLocation);
            }
            catch (Exception e)
            {
                _logger.LogError(e, null);
            }
        }

        public object Flush()
        {
            return DiagnosticTracker.Instance.Flush();
        }

        public void Stop()
        {
            DiagnosticTracker.Instance.Stop();
        }

        public object SetUserId(string id)
        {
            return DiagnosticTracker.Instance.SetUserId(id);
        }

        /// <summary>
        /// Both arguments are typed as object, so an event that is not an IEvent, or a non-null
        /// subject that is not a Subject, throws InvalidCastException.
        /// </summary>
        public void Track(object newEvent, object eventSubject = null)
        {
            DiagnosticTracker.Instance.Track((IEvent) newEvent, (Subject) eventSubject);
        }

        /// <summary>
        /// TakeLast with the total item count returns every record, and all their ids are deleted
        /// in one call. If that deletion throws, the whole database file is removed instead and the
        /// error is logged.
        /// </summary>
        public void ClearStorage()
        {
            if (_storage == null)
            {
                return;
            }

            var storageRecords = _storage.TakeLast(_storage.TotalItems);
            if (storageRecords == null)
            {
                return;
            }

            try
            {
                _storage.Delete(storageRecords.ConvertAll(i => i.Id));
            }
            catch (Exception e)
            {
                DeleteSnowPlowDb();
                _logger.LogError(e, null);
            }
        }

        private static void DeleteSnowPlowDb()
        {
            if (File.Exists(PathProvider.SnowPlowEventsDbPath))
            {
                File.Delete(PathProvider.SnowPlowEventsDbPath);
            }
        }

        private DesktopContext CreateDesktopContext()
        {
            return new DesktopContext()
                .SetOsIs64Bit(global::System.Environment.Is64BitOperatingSystem)
                .SetOsServicePack(global::System.Environment.OSVersion.ServicePack)
                .SetOsType(global::System.Environment.OSVersion.Platform.ToString())
                .SetOsVersion(global::System.Environment.OSVersion.VersionString)
                .Build();
        }
    }
}
