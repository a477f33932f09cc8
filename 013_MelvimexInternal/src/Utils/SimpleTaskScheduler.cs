/*
 * Starts unstarted tasks after a delay, with priorities, driven by a periodic timer. ScheduleTask
 * records a due time in milliseconds on an internal stopwatch, and each timer tick starts at most
 * one queued unit, choosing by highest priority among due units. Units with the same non-blank key
 * merge instead of queuing twice. Close disposes the timer, after which scheduling returns false
 * and units still queued are never started.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Melvimex.Internal.Utils
{
    internal class SimpleTaskScheduler
    {
        private readonly List<TaskUnit> _taskQueue = new List<TaskUnit>(128);
        private readonly Stopwatch _watch = Stopwatch.StartNew();
        private Timer _timer;

        public SimpleTaskScheduler(TimeSpan period)
        {
            // The period is both the first delay and the interval; passing this as state lets the
            // static callback reach the instance.
            _timer = new Timer(RunTask, this, period, period);
        }

        public void Close()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Returns true when a new unit is queued, false after Close or when the key merged into an
        /// existing unit.
        /// </summary>
        public bool ScheduleTask(Task task, TimeSpan startIn, int priority = 0, string key = "")
        {
            if (_timer == null) return false;

            lock (_taskQueue)
            {
                // Example: at 5000 ms elapsed with startIn of 2 seconds, RunTime is 7000.
                var time = _watch.ElapsedMilliseconds + (long)startIn.TotalMilliseconds;

                if (!string.IsNullOrWhiteSpace(key))
                {
                    var existingUnit = _taskQueue.FirstOrDefault(t => t.Key == key);
                    if (existingUnit != null)
                    {
                        // The merged unit keeps the higher priority and the earlier time, and the
                        // new task is dropped. Example: existing (priority 1, 7000) plus new
                        // (priority 3, 6000) becomes (3, 6000) with the original task.
                        existingUnit.Priority = Math.Max(existingUnit.Priority, priority);
                        existingUnit.RunTime = Math.Min(existingUnit.RunTime, time);
                        return false;
                    }
                }

                _taskQueue.Add(new TaskUnit
                {
                    Task = task,
                    Priority = priority,
                    RunTime = time,
                    Key = key
                });

                return true;
            }
        }

        /// <summary>
        /// Timer callback; one unit per tick, so throughput is bounded by the period.
        /// </summary>
        private static void RunTask(object state)
        {
            var scheduler = state as SimpleTaskScheduler;
            var time = scheduler._watch.ElapsedMilliseconds;
            TaskUnit unit = null;

            lock (scheduler._taskQueue)
            {
                // Due means RunTime strictly earlier than the current elapsed time.
                var pending = scheduler._taskQueue.Where(t => t.RunTime < time).ToList();
                if (pending.Count > 0)
                {
                    // The highest priority among due units picks the group, and the earliest
                    // RunTime across all queued units with that priority is chosen.
                    var priority = pending.Max(t => t.Priority);
                    unit = scheduler._taskQueue
                        .Where(t => t.Priority == priority)
                        .OrderBy(t => t.RunTime)
                        .FirstOrDefault();
                }

                if (unit != null)
                {
                    scheduler._taskQueue.Remove(unit);
                }
            }

            if (unit != null)
            {
                try
                {
                    // The unit is already removed, so if Start throws, for example for a task
                    // already started, it is dropped and not retried.
                    unit.Task.Start();
                }
                catch
                {
                    // ignored
                }
            }
        }

        private class TaskUnit
        {
            public string Key { get; set; }
            public int Priority { get; set; }
            public long RunTime { get; set; }
            public Task Task { get; set; }
        }
    }
}
