/*
 * After a sync run, copies selected progress events into the Windows event log when event
 * reporting is enabled in the reporting settings. Status and error entries are merged, filtered to
 * the configured event ids, and written on a background task under a fixed source and log name.
 * Error entries become Error or Warning entries depending on whether they are fatal, and all
 * others become Information. Each message carries the profile name and tool version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Reflection;
using Melvimex.Synctool.Worker.Common;
using Melvimex.Synctool.Worker.DataModel;
using Melvimex.Synctool.Worker.Infrastructure;
using Melvimex.Synctool.Worker.Settings.Current;

namespace Melvimex.Synctool.Worker.Reporting.Reporters
{
    class WindowsEventsReporting : WorkerBase, IWindowsEventsReporter
    {
        public WindowsEventsReporting(SyncSettings settings, TypeRegistery factories) : base(settings, factories) { }

        private static string _version;
        /// <summary>
        /// Kept in a static field, so the reflection lookup runs once per process. ToString(3)
        /// keeps major.minor.build.
        /// </summary>
        private string Version =>
            _version ??= Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        public async Task Report(UpdateResults results, 
            List<ProgressLogData> statusLog, 
            List<ProgressErrorLogData> errorLog, ISyncProgress progress)
        {
            if (!_settings.ReportingSettings.WindowsEventsReport)
            {
                _logger.Log("Not writing events to windows event log", ESyncLogLevel.Trace);
                return;
            }

            progress.ReportStatus("Sending events to Windows events log", EEventId.WindowsEvents);

            // The event log calls run on a separate task so the caller's thread is not blocked.
            // Awaiting it means Report completes only after writing, or after reporting the
            // failure.
            await Task.Factory.StartNew(() =>
            {
                // A null EventsToReport list means nothing is written. Entries with the highest
                // OrderId come first, with ties in date order.
                var data = statusLog.Concat(errorLog)
                    .Where(e => _settings.ReportingSettings.EventsToReport?.Contains(e.EventId) ?? false)
                    .OrderByDescending(e => e.OrderId)
                    .ThenBy(e => e.Date);

                const string sourceName = "Melvimex Sync Tool";
                const string logName = "Melvimex Sync Tool";

                // Failures creating the source or opening or writing the log are reported as
                // non-fatal rather than thrown to the caller.
                try
                {
                    // Create the source, if it does not already exist.
                    if (!EventLog.SourceExists(sourceName))
                    {
                        // An event log source should not be created and immediately used.
                        // There is a latency time to enable the source, it should be created
                        // prior to executing the application that uses the source.
                        EventLog.CreateEventSource(sourceName, logName);
                    }

                    using (var eventLog = new EventLog(logName))
                    {
                        eventLog.Source = sourceName;
                    
                        foreach (var entry in data)
                        {
                            // Error entries are those of type ProgressErrorLogData, and the id
                            // written is the EEventId value cast to int.
                            var type = entry is ProgressErrorLogData e ?
                                (e.Fatal ? EventLogEntryType.Error : EventLogEntryType.Warning)
                                : EventLogEntryType.Information;

                            var msg = FromatLog(entry);
                            eventLog.WriteEntry(msg, type, (int)entry.EventId);
                        }
                    }
                }
                catch (Exception e)
                {
                    progress.ReportError("Failed to send events to windows event logs", false, EEventId.WindowsEventsError, e.ToString());
                }
            });
        }

        /// <summary>
        /// Both formats share one layout and differ only in the level label, which for error
        /// entries comes from the Fatal flag.
        /// </summary>
        private string FromatLog(ProgressLogData data)
        {
            if (data is ProgressErrorLogData e)
            {
                string level = e.Fatal ? "Error" : "Warning";
                return $"Level: {level}\nProfile: {_settings.ProfileName}\nSynctool version: {Version}\nMessage: {e.Message}\nTimestamp: {e.Date}";
            }

            return $"Level: Information\nProfile: {_settings.ProfileName}\nSynctool version: {Version}\nMessage: {data.Message}\nTimestamp: {data.Date}";
        }
    }
}
