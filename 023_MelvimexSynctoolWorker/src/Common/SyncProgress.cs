/*
 * Root progress object for a sync: it forwards numeric progress through Progress<double>, records
 * every status and error in its logs, raises an event for each, and passes them to the optional
 * logger and analytics. After a fatal error or a Cancel call, CanContinue stays false for good,
 * because neither flag is ever cleared.
 */
using System;
using System.Collections.Generic;

namespace Melvimex.Synctool.Worker.Common
{
	public class SyncProgress : Progress<double>, ISyncProgress
	{
		public event EventHandler<bool> CancelChanged;

		public bool CanContinue => !IsCanceled && !HasFatalError;

		public event EventHandler<ProgressErrorLogData> ErrorChanged;

		public IReadOnlyList<ProgressErrorLogData> ErrorLog => _errorLog.AsReadOnly();

		public bool HasFatalError { get; private set; }

		public bool IsCanceled { get; private set; }

		public event EventHandler<ProgressLogData> StatusChanged;

		private readonly ISyncAnalytics _analytics;
		private readonly List<ProgressErrorLogData> _errorLog = new List<ProgressErrorLogData>();
		private readonly ISyncLogger _logger;
		private readonly List<ProgressLogData> _statusLog = new List<ProgressLogData>();

		public IReadOnlyList<ProgressLogData> StatusLog => _statusLog.AsReadOnly();

		public SyncProgress(ISyncLogger logger, ISyncAnalytics analytics)
		{
			_logger = logger;
			_analytics = analytics;
		}

		public void Cancel()
		{
			_logger?.Log("Progress canceled", ESyncLogLevel.Trace);
			IsCanceled = true;
			CancelChanged?.Invoke(this, true);
		}

		public ProgressErrorLogData ReportError(string error, bool fatal, EEventId eventId, string details)
		{
			var errorData = new ProgressErrorLogData(DateTimeOffset.Now, error, details, fatal, eventId);
			return ReportErrorImpl(errorData);
		}

		public ProgressErrorLogData ReportErrorImpl(ProgressErrorLogData errorObj)
		{
			_logger?.Log($"Error reported: {errorObj.Message}, eventId: {(int)errorObj.EventId}, fatal: {errorObj.Fatal}, details: {errorObj.Details}", ESyncLogLevel.Warning);
			// Sticky: a later non-fatal error cannot clear an earlier fatal one.
			HasFatalError = HasFatalError || errorObj.Fatal;
			_errorLog.Add(errorObj);
			ErrorChanged?.Invoke(this, errorObj);
			// Each error goes through these steps in order: log, fatal flag, error list,
			// ErrorChanged event, OnError hook for subclasses, then analytics.
			OnError(errorObj);
			_analytics?.LogEvent(errorObj);
			return errorObj;
		}

		public ProgressResourceErrorLogData ReportResourceError(string error, bool fatal, bool isBlockingResource, EEventId eventId, string details = null)
		{
			var errorData = new ProgressResourceErrorLogData(DateTimeOffset.Now, error, details, fatal, isBlockingResource, eventId);
			// ReportErrorImpl returns the object it was given, so this cast always succeeds.
			return ReportErrorImpl(errorData) as ProgressResourceErrorLogData;
		}

		public ProgressLogData ReportStatus(string status, EEventId eventId, double? value)
		{
			_logger?.Log($"Status reported: {status}, eventId: {(int)eventId}", ESyncLogLevel.Trace);
			// Progress<double> implements Report explicitly, hence the interface cast below. The
			// value is posted to the synchronization context captured when this object was
			// constructed, or to the thread pool if there was none.
			if (value != null)
			{
				((IProgress<double>)this).Report(value.Value);
			}
			var statusData = new ProgressLogData(DateTimeOffset.Now, status, eventId);
			_statusLog.Add(statusData);
			StatusChanged?.Invoke(this, statusData);
			OnStatus(statusData);
			_analytics?.LogEvent(statusData);
			return statusData;
		}

		protected virtual void OnError(ProgressErrorLogData error)
		{
		}

		protected virtual void OnStatus(ProgressLogData status)
		{
		}
	}
}
