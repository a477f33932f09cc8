/*
 * Runs background work through named queues, a delayed poll scheduler or the thread pool, and uses
 * a dedicated thread to watch fire-and-forget tasks so their exceptions are logged. Initialize
 * must run before any queue or poll call, because it builds the queues, the poll scheduler and the
 * monitor thread. Fire-and-forget tasks go into a locked queue that the monitor thread drains,
 * putting back tasks that are still running. Dispose closes the queues and the poll scheduler,
 * then stops the monitor thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Extensions;
using Melvimex.Common.Interfaces;
using Melvimex.Common.Types;
using Melvimex.Internal.Utils;

namespace Melvimex.Internal
{
   public class MelvimexTaskScheduler : ITaskScheduler, IInitializable, IDisposable
   {
      #region private data

      /// <summary>
      /// Starts signalled, so the monitor thread's first WaitOne passes at once; Set is called
      /// after each enqueue and again on shutdown to wake the thread.
      /// </summary>
      private readonly AutoResetEvent _monitorSomething = new AutoResetEvent(true);
      private readonly Queue<Task> _monitoredTasks = new Queue<Task>();

      private readonly Dictionary<string, SimpleTaskQueue> _namedQueues = new Dictionary<string, SimpleTaskQueue>();
      private bool _disposed = false;
      /// <summary>
      /// Volatile because the monitor thread reads it in its loops while Dispose clears it from
      /// another thread.
      /// </summary>
      private volatile bool _monitoring = true;
      private SimpleTaskScheduler _pollScheduler;
      private Thread _taskMonitor;

      #endregion

      #region Public methods, properties, etc...

      void IDisposable.Dispose()
      {
         if (_disposed)
         {
            return;
         }

         _disposed = true;
         if (_namedQueues.Values.Any(x => x != null))
         {
            try
            {
               Task.WhenAll(_namedQueues.Values.Select(q => q.Close())).CFWait();
            }
            catch (Exception ex)
            {
               MelvimexCore.Get<ILogger>().LogException(ex, ELogLevel.Error);
            }

            _namedQueues.Clear();
         }

         if (_pollScheduler != null)
         {
            _pollScheduler.Close();
            _pollScheduler = null;
         }


         if (_taskMonitor != null)
         {
            // Clearing the flag before signalling means the woken monitor loop sees false and
            // exits; the join then waits up to 500 ms for it.
            _monitoring = false;
            _monitorSomething.Set();
            if (!_taskMonitor.Join(TimeSpan.FromMilliseconds(500)))
            {
               _taskMonitor.Abort();
            }

            _taskMonitor = null;
         }
      }

      public void Initialize()
      {
         // The names added here are the only ones GetQueue accepts, and any other name throws;
         // each number is passed to SimpleTaskQueue's constructor.
         _namedQueues["DownloadQueue"] = new SimpleTaskQueue(3);
         _namedQueues["UploadQueue"] = new SimpleTaskQueue(3);
         _namedQueues["AssetQueue"] = new SimpleTaskQueue(3);
         _namedQueues["AttachmentSaveQueue"] = new SimpleTaskQueue(3);
         _namedQueues["ScanQueue"] = new SimpleTaskQueue(1);

         _namedQueues["ContactQueue"] = new SimpleTaskQueue(5);
         _namedQueues["OpenedByQueue"] = new SimpleTaskQueue(1);

         _pollScheduler = new SimpleTaskScheduler(Common.Resources.MessageMaxPollPeriod);

         _taskMonitor = new Thread(MonitorTasks) {Name = "Melvimex Task monitor"};
         _taskMonitor.Start();
      }

      void ITaskScheduler.MonitorTask(Task task)
      {
         if (task != null && !_disposed)
         {
            AddTaskToMonitor(task);
         }
      }

      void ITaskScheduler.RunAndForget(Action work)
      {
         if (!_disposed)
         {
            AddTaskToMonitor(Task.Factory.StartNew(() => work()));
         }
      }

      void ITaskScheduler.RunAndForget(Func<Task> work)
      {
         if (!_disposed)
         {
            AddTaskToMonitor(Task.Factory.StartNew(() => work().CFWait()));
         }
      }

      Task ITaskScheduler.StartTask(Action work)
      {
         return Task.Factory.StartNew(work);
      }

      Task<TResult> ITaskScheduler.StartTask<TResult>(Func<TResult> work)
      {
         return Task.Factory.StartNew(work);
      }

      Task ITaskScheduler.StartTaskOnPollScheduler(Action work, TimeSpan minRunDelay, int priority, string key)
      {
         var retval = new Task(work);
         // If disposed, or if the poll scheduler declines the task, an already completed task is
         // returned so callers can still await it, but the work never runs.
         return _disposed || !_pollScheduler.ScheduleTask(retval, minRunDelay, priority, key)
            ? Task.FromResult(default(object))
            : retval;
      }

      Task ITaskScheduler.StartTaskOnQueue(string queueName, Action work, string key)
      {
         if (!_disposed)
         {
            var queue = GetQueue(queueName);

            var task = new Task(work);
            return queue.ScheduleTask(task, key);
         }

         return Task.FromResult(default(object));
      }

      Task<TResult> ITaskScheduler.StartTaskOnQueue<TResult>(string queueName, Func<TResult> work, string key)
      {
         if (!_disposed)
         {
            var queue = GetQueue(queueName);

            var task = new Task<TResult>(work);
            // The as cast yields null if the queue returns a task that is not a Task<TResult>.
            return queue.ScheduleTask(task, key) as Task<TResult>;
         }

         return Task.FromResult(default(TResult));
      }

      void ITaskScheduler.WaitContextFree(Func<Task> work)
      {
         // When a synchronization context is present, the work starts on a pool thread, so its
         // continuations do not need the context this thread is blocking.
         if (SynchronizationContext.Current != null)
         {
            Task.Factory.StartNew(() => work().Wait()).CFWait();
         }
         else work().CFWait();
      }

      TResult ITaskScheduler.WaitContextFree<TResult>(Func<Task<TResult>> work)
      {
         if (SynchronizationContext.Current != null)
         {
            return Task.Factory.StartNew(() => work().GetAwaiter().GetResult()).CFWait();
         }

         return work().CFWait();
      }

      private void AddTaskToMonitor(Task task)
      {
         // Once monitoring has stopped, tasks are dropped rather than queued, so nothing builds up
         // after shutdown.
         if (task != null && _monitoring)
         {
            lock (_monitoredTasks)
            {
               _monitoredTasks.Enqueue(task);
            }

            _monitorSomething.Set();
         }
      }

      private SimpleTaskQueue GetQueue(string queueName)
      {
         if (_namedQueues.ContainsKey(queueName))
            return _namedQueues[queueName];
         throw new Exception("Unknown queue");
      }

      private void MonitorTasks()
      {
         while (_monitoring)
         {
            // Blocks until a task is added or Dispose signals; the inner loop then drains
            // everything queued.
            _monitorSomething.WaitOne();

            Task t = null;
            do
            {
               t = null;
               lock (_monitoredTasks)
               {
                  if (_monitoredTasks.Count > 0)
                  {
                     t = _monitoredTasks.Dequeue();
                  }
               }

               if (t != null)
               {
                  try
                  {
                     // A task still running after 100 ms goes to the back of the queue, so one
                     // slow task does not hold up the others; a faulted task makes WaitAll throw,
                     // and that exception is logged.
                     if (!Task.WaitAll(new[] {t}, TimeSpan.FromMilliseconds(100)))
                     {
                        AddTaskToMonitor(t);
                     }
                  }
                  catch (Exception e)
                  {
                     MelvimexCore.Get<ILogger>().LogException(e);
                  }
               }
            } while (t != null && _monitoring);
         }
      }

      #endregion
   }
}
