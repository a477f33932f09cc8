/*
 * Tracks one sync run at a time and republishes its progress as ProgressStatus snapshots through
 * the Prism event aggregator. Initialize must run before CreateProgress, since the progress object
 * takes the logger and analytics, and the InProgress setter uses the aggregator. CreateProgress
 * subscribes to the new progress object's events. Each handler copies the lock-guarded last
 * status, changes the copy, stores it and publishes it. Disposing the returned progress calls
 * StopProgress, which gathers its logs and publishes a FinalProgressStatus.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Melvimex.Synctool.App.Events;
using Melvimex.Synctool.App.Services.Interfaces;
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.App.Services
{
    internal class ProgressService : IProgressService
    {
        /// <summary>
        /// Guards the copy, change and replace of _lastStatus, so two concurrent events cannot lose
        /// each other's update.
        /// </summary>
        private readonly object _lastStatusLock = new object();
        private ISyncAnalytics _analytics;
        private IEventAggregator _eventAggregator;
        private bool _inProgress;
        private ProgressStatus _lastStatus;
        private ISyncLogger _logger;

        public SyncProgress CurrentProgress { get; private set; }

        /// <summary>
        /// The setter publishes InProgressEvent on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool InProgress
        {
            get => _inProgress; private set
            {
                _inProgress = value;

                _eventAggregator.GetEvent<InProgressEvent>()
                .Publish(_inProgress);
            }
        }

        public ProgressStatus LastStatus
        {
            get
            {
                lock (_lastStatusLock)
                {
                    return _lastStatus;
                }
            }

            private set
            {
                lock (_lastStatusLock)
                {
                    _lastStatus = value;
                }
            }
        }

        public List<ProgressLogData> Logs { get; private set; } = new List<ProgressLogData>();

        public ProgressService()
        { }

        public ISyncServiceProgress CreateProgress()
        {
            // Detaches the previous run's handlers, so late events from it cannot change the new
            // run's status.
            if (CurrentProgress != null)
            {
                CurrentProgress.CancelChanged -= CurrentProgress_CancelChanged;
                CurrentProgress.ErrorChanged -= CurrentProgress_ErrorChanged;
                CurrentProgress.ProgressChanged -= CurrentProgress_ProgressChanged;
                CurrentProgress.StatusChanged -= CurrentProgress_StatusChanged;
            }

            CurrentProgress = new SyncServiceProgress(_logger, _analytics, this);
            CurrentProgress.CancelChanged += CurrentProgress_CancelChanged;
            CurrentProgress.ErrorChanged += CurrentProgress_ErrorChanged;
            CurrentProgress.ProgressChanged += CurrentProgress_ProgressChanged;
            CurrentProgress.StatusChanged += CurrentProgress_StatusChanged;
            InProgress = true;
            // Resets the status to Ready with value 0 for the new run.
            _lastStatus = new ProgressStatus() { CanContinue = true, IsErrored = false, LastStatus = "Ready", Value = 0 };
            return CurrentProgress as ISyncServiceProgress;
        }

        public void Initialize(IEventAggregator eventAggregator,
        ISyncLogger logger,
        ISyncAnalytics analytics)
        {
            _eventAggregator = eventAggregator;
            _logger = logger;
            _analytics = analytics;
        }

        private void CurrentProgress_CancelChanged(object sender,
        bool canceled)
        {
            // After StopProgress sets InProgress false, further events from this progress are
            // ignored.
            if (InProgress)
            {
                ProgressStatus status;
                lock (_lastStatusLock)
                {
                    // Handlers never mutate a status that was already stored, so each published
                    // object stays a stable snapshot for subscribers.
                    status = _lastStatus.Copy();
                    // CanContinue can only go from true to false. If cancel turns true and later
                    // false again, CanContinue stays false.
                    status.CanContinue = status.CanContinue && !canceled;
                    status.IsCanceled = canceled;
                    _lastStatus = status;
                }

                _eventAggregator.GetEvent<ProgressEvent>()
                .Publish(status);
            }
        }

        private void CurrentProgress_ErrorChanged(object sender, ProgressErrorLogData e)
        {
            if (InProgress)
            {
                ProgressStatus status;
                lock (_lastStatusLock)
                {
                    status = _lastStatus.Copy();
                    status.LastStatus = e.Message;
                    // Details are kept only for a fatal UnknownError. Any other error clears them.
                    status.Details = (e.EventId == EEventId.UnknownError && e.Fatal) ? e.Details : null;
                    status.IsErrored = e.Fatal;
                    status.HasWarnings = false;
                    // A fatal error stops continuation for good, while a non-fatal one leaves
                    // CanContinue as it was.
                    status.CanContinue = status.CanContinue && !e.Fatal;
                    _lastStatus = status;
                }

                _eventAggregator.GetEvent<ProgressEvent>()
                .Publish(status);
            }
        }

        private void CurrentProgress_ProgressChanged(object sender, double e)
        {
            if (InProgress)
            {
                ProgressStatus status;
                lock (_lastStatusLock)
                {
                    status = _lastStatus.Copy();
                    status.Value = e;
                    _lastStatus = status;
                }

                _eventAggregator.GetEvent<ProgressEvent>()
                .Publish(status);
            }
        }

        private void CurrentProgress_StatusChanged(object sender,
        ProgressLogData e)
        {
            if (InProgress)
            {
                ProgressStatus status;
                lock (_lastStatusLock)
                {
                    status = _lastStatus.Copy();
                    status.LastStatus = e.Message;
                    _lastStatus = status;
                }

                _eventAggregator.GetEvent<ProgressEvent>()
                .Publish(status);
            }
        }

        private void StopProgress()
        {
            // Merges status and error entries into one list ordered by OrderId.
            Logs = CurrentProgress.StatusLog.Concat(CurrentProgress.ErrorLog).OrderBy(l => l.OrderId).ToList();
            InProgress = false;
            // The final status is built from the progress object's own flags and error log, not
            // from _lastStatus. HasWarnings is true when errors were logged but none was fatal.
            // EventId and LastStatus come from the first fatal error and are null when there is
            // none.
            FinalProgressStatus status = new FinalProgressStatus
            {
                CanContinue = false,
                IsErrored = CurrentProgress.HasFatalError,
                HasWarnings = CurrentProgress.ErrorLog.Any() && !CurrentProgress.HasFatalError,
                IsCanceled = CurrentProgress.IsCanceled,
                Details = CurrentProgress.ErrorLog.FirstOrDefault(e => e.Fatal && e.EventId == EEventId.UnknownError)?.Details,
                EventId = CurrentProgress.ErrorLog.FirstOrDefault(e => e.Fatal)?.EventId,
                LastStatus = CurrentProgress.ErrorLog.FirstOrDefault(e => e.Fatal)?.Message
            };
            _eventAggregator.GetEvent<ProgressEvent>()
                .Publish(status);
        }

        /// <summary>
        /// Ending a run depends on disposing this object, because that is the only path to
        /// StopProgress.
        /// </summary>
        private class SyncServiceProgress : SyncProgress, ISyncServiceProgress
        {
            private readonly ProgressService _service;

            public SyncServiceProgress(ISyncLogger logger,
            ISyncAnalytics analytics,
            ProgressService service) : base(logger, analytics)
            {
                _service = service;
            }

            public void Dispose()
            {
                _service.StopProgress();
            }
        }
    }
}
