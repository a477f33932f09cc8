/*
 * Runs tasks that are created but not yet started, with at most queueSize running at once; extra
 * tasks wait in FIFO order. A continuation on each started task removes it from tracking and
 * starts the next queued one. An optional key deduplicates work: while a keyed task is queued or
 * running, scheduling the same key returns that task instead. All state is guarded by one lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;

namespace Melvimex.Internal.Utils
{
    public class SimpleTaskQueue
    {
        private readonly int _maxConcurrentTasks;
        private readonly object _taskLock = new object();

        private readonly Dictionary<string, Task> _keyedTasks = new Dictionary<string, Task>();
        private readonly List<Task> _runningTasks = new List<Task>();
        private readonly Queue<Task> _scheduledTasks = new Queue<Task>();

        private bool _running = true;

        public SimpleTaskQueue(int queueSize)
        {
            // A value of 0 or less means no task ever starts, since the running count can never be
            // below it.
            _maxConcurrentTasks = queueSize;
        }

        /// <summary>
        /// After closing, queued tasks are dropped without starting and new ones are not started. Only
        /// tasks already running are awaited.
        /// </summary>
        public async Task Close()
        {
            Task[] running;
            lock (_taskLock)
            {
                _running = false;
                _scheduledTasks.Clear();
                running = _runningTasks.ToArray();
            }

            await Task.WhenAll(running);
        }

        /// <summary>
        /// Returns the task the caller should await: the passed task, an earlier task registered
        /// under the same key, or a completed task once the queue is closed.
        /// </summary>
        public Task ScheduleTask(Task task, string key = null)
        {
            lock (_taskLock)
            {
                if (!_running)
                {
                    // After Close the passed task never runs. It is disposed only if already
                    // complete, since disposing an unfinished task throws.
                    if (task.IsCompleted)
                    {
                        task.Dispose();
                    }
                    return Task.CompletedTask;
                }

                if (key != null)
                {
                    // When the key is already present, the new task is never started and the
                    // caller gets the earlier one. The key stays mapped until that task completes.
                    if (_keyedTasks.ContainsKey(key))
                    {
                        try
                        {
                            return _keyedTasks[key];
                        }
                        catch (System.Exception err)
                        {
                            MelvimexCore.Get<ILogger>().LogException(err, ELogLevel.Error);
                        }
                    }
                    _keyedTasks[key] = task;
                }

                // Example: with queueSize 2 and three calls, the first two start at once and the
                // third waits until one of them finishes.
                if (_runningTasks.Count < _maxConcurrentTasks)
                {
                    RunTask(task);
                }
                else
                {
                    _scheduledTasks.Enqueue(task);
                }
            }

            return task;
        }

        private void ContinueTask(Task oldTask)
        {
            lock (_taskLock)
            {
                _runningTasks.Remove(oldTask);
                // Linear scan to find the key mapped to the finished task, if any.
                var key = _keyedTasks.Where(k => k.Value == oldTask).Select(kv => kv.Key).FirstOrDefault();
                if (key != null)
                {
                    _keyedTasks.Remove(key);
                }

                // Run another task if one is scheduled
                if (_scheduledTasks.Count > 0 && _running)
                {
                    // Each finished task frees exactly one slot, so at most one queued task is
                    // started here.
                    var newTask = _scheduledTasks.Dequeue();
                    RunTask(newTask);
                }
            }
        }

        private void RunTask(Task task)
        {
            // Start requires a task that has not been started; any other task throws here before
            // being tracked, and the exception leaves ScheduleTask or the continuation.
            task.Start();
            _runningTasks.Add(task);
            // ContinueWith with default options runs on success, fault or cancellation alike, so
            // the slot is always released.
            task.ContinueWith(ContinueTask);
        }
    }
}
