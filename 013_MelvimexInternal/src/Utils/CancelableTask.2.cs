/*
 * Keeps one current unit of work per instance. Starting new work cancels the previous token, moves
 * the still-running previous task into a list of old tasks, and schedules the new delegate on the
 * shared scheduler or on a named queue. Callers can later wait for those superseded tasks. One
 * lock guards the current task, its token source and the old-task list, including from the
 * continuation that disposes finished token sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melvimex.Common;
using Melvimex.Common.Interfaces;

namespace Melvimex.Internal.Utils
{
  public class CancelableTask
  {
    // we use general scheduler because whenever there is a stepped workflow (see ComposeMailViewModel.Send) then that may utilize
    // that same calling mechanism.
    private readonly ITaskScheduler _melvimexTaskScheduler = MelvimexCore.Get<ITaskScheduler>();
    private readonly object _locker = new object();
    private readonly string _queueName;

    private System.Threading.Tasks.Task _task;
    private System.Threading.CancellationTokenSource _tokenSource;
    private readonly List<System.Threading.Tasks.Task> _oldTasks = new List<System.Threading.Tasks.Task>();

    public CancelableTask(string queueName = null)
    {
      _queueName = queueName;
    }

    /// <summary>
    /// Null when no work is running or when the current work was started with an external token.
    /// </summary>
    public System.Threading.CancellationToken? CancelToken
    {
      get
      {
        lock (_locker)
        {
          return _tokenSource?.Token;
        }
      }
    }

    public Task Task => _task;

    public void Cancel()
    {
      try
      {
        lock (_locker)
        {
          _tokenSource?.Cancel();
          SaveCurrentTask();
          _task = null;
          _tokenSource = null;
        }
      }
      catch
      {
        // ignored
      }
    }

    /// <summary>
    /// The work delegate captures its own token, so it keeps seeing the token of its run after
    /// later calls replace the fields.
    /// </summary>
    public Task StartNew(Action<System.Threading.CancellationToken> work, System.Threading.CancellationToken? externalToken = null)
    {
      System.Threading.CancellationToken token;
      System.Threading.CancellationTokenSource cts;
      lock (_locker)
      {
        try
        {
          if ((_tokenSource != null) && !_tokenSource.IsCancellationRequested)
          {
            _tokenSource.Cancel();
          }
        }
        catch
        {
          // ignored
        }
        SaveCurrentTask();

        if (externalToken == null)
        {
          _tokenSource = new System.Threading.CancellationTokenSource();
          token = _tokenSource.Token;
        }
        else
        {
          // An external token is not owned here, so Cancel and CancelToken cannot reach it.
          _tokenSource = null;
          token = externalToken.Value;
        }
        if (_queueName == null)
        {
          _task = _melvimexTaskScheduler.StartTask(() => work(token));
        }
        else
        {
          _task = _melvimexTaskScheduler.StartTaskOnQueue(_queueName, () => work(token), queueName: null);
        }

        cts = _tokenSource;
        // Disposes this run's own source when the task ends and clears the field only if no newer
        // StartNew has replaced it; with an external token cts is null and nothing is disposed.
        _task.ContinueWith((t) =>
        {
          lock (_locker)
          {
            if (cts != null)
            {
              cts.Dispose();
              if (_tokenSource == cts)
              {
                _tokenSource = null;
              }
            }
          }
        });
      }
      return _task;
    }

    public bool WaitForOldTasks(TimeSpan timeout)
    {
      System.Threading.Tasks.Task[] tasks;
      lock (_locker)
      {
        tasks = _oldTasks.ToArray();
        // The snapshot is taken before pruning, so tasks that finished in between are still in it
        // and simply count as done.
        ClearTasks();
      }
      // Returns false if any task in the snapshot is still running when the timeout expires.
      bool completed = System.Threading.Tasks.Task.WaitAll(tasks, timeout);
      return completed;
    }

    public async System.Threading.Tasks.Task WaitForOldTasksAsync()
    {
      System.Threading.Tasks.Task[] tasks;
      lock (_locker)
      {
        tasks = _oldTasks.ToArray();
        ClearTasks();
      }
      await System.Threading.Tasks.Task.WhenAll(tasks);
    }

    private void ClearTasks()
    {
      _oldTasks.RemoveAll((t) => t.IsCompleted || t.IsCanceled);
    }

    private void SaveCurrentTask()
    {
      ClearTasks();

      // _task can be completed canceled
      if ((_task != null) && !_task.IsCompleted && !_task.IsCanceled)
      {
        _oldTasks.Add(_task);
      }
    }
  }
}
