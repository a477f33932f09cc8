/*
 * Converts a running count of finished items into a fraction of maxCount and reports it through
 * the SubSyncProgress base, at most once per 100 ms; calls in between only advance the count.
 */
using System;
using System.Diagnostics;

namespace Melvimex.Synctool.Worker.Common
{
    public class CountProgress : SubSyncProgress, ICountProgress
    {
        private readonly int _maxCount;
        private int _count = 0;

        private readonly Stopwatch _stopWatch;

        public CountProgress(ISyncProgress progress, int maxCount) : this(progress, maxCount, 0.0, 1.0)
        {
        }
        public CountProgress(ISyncProgress progress, int maxCount, double start, double end) : base(progress, start, end)
        {
            _maxCount = maxCount;
            _stopWatch = new Stopwatch();
            // Because the stopwatch starts here, nothing is reported in the first 100 ms, and an
            // increment within 100 ms of the last report stays unreported.
            _stopWatch.Start();
        }

        public void Increment()
        {
            var increment = CaculateIncrement();

            //only report once every 100 milliseconds
            if (_stopWatch.ElapsedMilliseconds > 100)
            {
                Report(increment);
                _stopWatch.Restart();
            }
        }

        public void Increment(string status, EEventId eventId)
        {
            var increment = CaculateIncrement();

            //only report once every 100 milliseconds
            if (_stopWatch.ElapsedMilliseconds > 100)
            {
                ReportStatus(status, eventId, increment);
                _stopWatch.Restart();
            }
        }

        private double CaculateIncrement()
        {
            // Capped at _maxCount, so extra calls keep yielding 1.0; with maxCount 4, three calls
            // give 3/4 = 0.75.
            _count = Math.Min(_count + 1, _maxCount);
            var increment = _count / (double)_maxCount;
            return increment;
        }

        public static CountProgress operator ++(CountProgress p)
        {
            p.Increment();
            return p;
        }
    }
}
