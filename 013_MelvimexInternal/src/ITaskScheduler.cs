using System;
using System.Threading.Tasks;
using Melvimex.Internal;

namespace Melvimex.Common.Interfaces
{
    /// <summary>
    /// Runs background work: fire-and-forget tasks that are monitored, named queues with their own
    /// concurrency limits, and a poll scheduler. Set up once by <see cref="IInitializable.Initialize"/>.
    /// </summary>
    public interface ITaskScheduler : IInitializable
    {
        void MonitorTask(Task task);

        void RunAndForget(Action work);

        void RunAndForget(Func<Task> work);

        Task StartTask(Action work);

        Task<TResult> StartTask<TResult>(Func<TResult> work);

        Task StartTaskOnPollScheduler(Action work, TimeSpan minRunDelay, int priority, string key);

        Task StartTaskOnQueue(string queueName, Action work, string key = null);

        Task<TResult> StartTaskOnQueue<TResult>(string queueName, Func<TResult> work, string key = null);

        void WaitContextFree(Func<Task> work);

        TResult WaitContextFree<TResult>(Func<Task<TResult>> work);
    }
}
