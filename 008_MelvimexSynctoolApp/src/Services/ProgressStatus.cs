/*
 * Snapshot of a sync run's progress state that ProgressService copies, changes and publishes on
 * each progress event.
 */
using Melvimex.Synctool.Worker.Common;

namespace Melvimex.Synctool.App.Services
{
    public class ProgressStatus
    {
        public bool CanContinue { get; set; }

        public string Details { get; set; }

        public EEventId? EventId { get; set; }

        public bool HasWarnings { get; set; }

        public bool IsCanceled { get; set; }

        public bool IsErrored { get; set; }

        public string LastStatus { get; set; }

        public double Value { get; set; }

        /// <summary>
        /// Returns a new instance carrying over CanContinue, IsCanceled, IsErrored, HasWarnings,
        /// LastStatus, Details and Value. The caller can change it without touching a status
        /// already published.
        /// </summary>
        public ProgressStatus Copy()
        {
            return new ProgressStatus
            {
                CanContinue = CanContinue,
                IsCanceled = IsCanceled,
                IsErrored = IsErrored,
                HasWarnings = HasWarnings,
                LastStatus = LastStatus,
                Details = Details,
                Value = Value,
            };
        }
    }
}
