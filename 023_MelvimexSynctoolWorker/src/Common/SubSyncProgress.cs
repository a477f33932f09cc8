/*
 * Maps a step's own 0-to-1 progress onto a slice of a parent progress, and passes errors, statuses
 * and state flags straight through to that parent.
 */
using System;
namespace Melvimex.Synctool.Worker.Common
{
	public class SubSyncProgress : ISyncProgress, IProgress<double>
	{
		public bool CanContinue => _progress.CanContinue;
		public bool HasFatalError => _progress.HasFatalError;
		public bool IsCanceled => _progress.IsCanceled;

		internal double _end;
		internal double _start;
		private ISyncProgress _progress;

		public SubSyncProgress(ISyncProgress progress, double start, double end)
		{
			_progress = progress;
			_start = start;
			_end = end;
			// Reporting the start on construction moves the parent to the beginning of the slice
			// before the step reports anything.
			_progress.Report(start);
		}

		public void Report(double value)
		{
			_progress.Report(Calculate(value).Value);
		}

		public ProgressErrorLogData ReportError(string error, bool fatal, EEventId eventId, string details)
		{
			return _progress.ReportError(error, fatal, eventId, details);
		}

		public ProgressResourceErrorLogData ReportResourceError(string error, bool fatal, bool isBlockingResource, EEventId eventId, string details = null)
		{
			return _progress.ReportResourceError(error, fatal, isBlockingResource, eventId, details);
		}

		public ProgressLogData ReportStatus(string status, EEventId eventId, double? value = null)
		{
			return _progress.ReportStatus(status, eventId, Calculate(value));
		}

		private double? Calculate(double? value)
		{
			if (value.HasValue)
			{
				// The value is first clamped to 0..1: with start 0.25 and end 1.0, a value of 0.5
				// maps to 0.625 and a value of 2 maps to 1.0. A null value stays null, so a status
				// without a value moves no progress.
				return _start + (_end - _start) * Math.Min(Math.Max(value.Value, 0.0), 1.0);
			}
			return null;
		}
	}
}
