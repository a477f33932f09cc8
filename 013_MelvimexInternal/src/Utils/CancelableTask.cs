/*
 * Runs one cancellable job at a time through the shared task scheduler, optionally on a named
 * queue. Each StartNew cancels the previous job's token source, moves the previous task into a
 * list of old tasks if it is still running, and starts the new job. All fields are guarded by one
 * instance lock. A continuation disposes each run's token source and clears the field only if no
 * later run has replaced it. WaitForOldTasks and WaitForOldTasksAsync let callers wait for the
 * superseded jobs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Utils
{
    public class CancelableTask
    {
        private readonly object _locker = new object();
        private readonly ITaskScheduler _melvimexTaskScheduler = MelvimexCore.Get<ITaskScheduler>();
        private readonly List<Task> _oldTasks = new List<Task>();
        private readonly string _queueName;
        private CancellationTokenSource _tokenSource;

        public CancelableTask(string queueName = null)
        {
            this._queueName = queueName;
        }

        public CancellationToken? CancelToken
        {
            get
            {
                lock (_locker)
                {
                                   // -- Inline == instead of pattern matching to simplify code coverage
		                            // ReSharper disable once UseNullPropagation
                                    // ReSharper disable once UseNullPropagationWhenPossible
                    return _tokenSource == null ? (CancellationToken?)null : _tokenSource.Token;
                }
            }
        }

        public Task Task { get; private set; }

        /// <summary>
        /// Cancel current task
        /// </summary>
        public void Cancel()
        {
            // Cancel on a source the continuation already disposed throws ObjectDisposedException,
            // which is swallowed here.
            try
            {
                lock (_locker)
                {
					_tokenSource?.Cancel();

					SaveCurrentTask();

                    this.Task = null;
                    this._tokenSource = null;
                }
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Starting new task for provided lambda, passing cancellation token to it
        /// Previous task will be cancelled (passed token is only for current task and nested tasks only)
        /// </summary>
        /// <returns>New task</returns>
        public Task StartNew(Action<CancellationToken> work, CancellationToken? externalToken = null)
        {
            lock (_locker)
            {
                // -- Cancel previous job
                try
                {
                    if (this._tokenSource?.IsCancellationRequested == false)
                        _tokenSource.Cancel();
                }
                catch
                {
                    // ignored
                }

                SaveCurrentTask();

                // With an external token no source is owned, so neither Cancel nor the next
                // StartNew can cancel this run.
                if (externalToken == null)
                {
                    this._tokenSource = new CancellationTokenSource();
                }
                else
                {
                    this._tokenSource = null;
                }

                var currentToken = externalToken?? this._tokenSource.Token;

                this.Task = _queueName == null
                            ? _melvimexTaskScheduler.StartTask(() => work(currentToken))
                            : _melvimexTaskScheduler.StartTaskOnQueue(_queueName, () => work(currentToken));

                var cts = this._tokenSource;

                this.Task.ContinueWith(t =>
                {
	                // -- Dispose CancellationTokenSource
                    lock (_locker)
                    {
                        if (cts != null)
                        {
                            cts.Dispose();

                            // Compared before clearing, so a newer source installed by a later
                            // StartNew is kept.
                            if (this._tokenSource == cts)
                                this._tokenSource = null;
                        }
                    }
                });

                return Task;
            }
        }

        public bool WaitForOldTasks(TimeSpan timeout)
        {
            Task[] myTasks;
            lock (_locker)
            {
                // The snapshot is waited on outside the lock so StartNew and Cancel are not
                // blocked; ClearTasks drops only finished tasks, so pending ones stay listed.
                myTasks = this._oldTasks.ToArray();
                ClearTasks();
            }

            // Returns false on timeout; a faulted or canceled task makes WaitAll throw
            // AggregateException.
            var res = Task.WaitAll(myTasks, timeout);
            return res;
        }

        public async Task WaitForOldTasksAsync()
        {
            Task[] myTasks;
            lock (_locker)
            {
                myTasks = this._oldTasks.ToArray();
                ClearTasks();
            }

            await Task.WhenAll(myTasks);
        }

        private void ClearTasks()
        {
            this._oldTasks.RemoveAll(t => t.IsCompleted || t.IsCanceled);
        }

        private void SaveCurrentTask()
        {
            ClearTasks();

            // Only unfinished tasks are kept, so later waits never include work that is already
            // done.
            if (this.Task?.IsCompleted == false && this.Task.IsCanceled == false)
                this._oldTasks.Add(this.Task);
        }
    }
}
