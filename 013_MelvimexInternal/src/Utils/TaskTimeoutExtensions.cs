using System;
using System.Threading.Tasks;

namespace Melvimex.Internal.Utils
{
    public static class TaskTimeoutExtensions
    {
        /// <summary>
        /// Waits for the task at most the timeout. The task's result when it ran to completion; when
        /// it was canceled, or did not end in time, default(T) instead of an exception, so callers
        /// test the task's IsCanceled and the result (a request left running is not stopped). A
        /// faulted task throws its own exception.
        /// </summary>
        public static async Task<T> WithTimeout<T>(this Task<T> task, TimeSpan timeout)
        {
            Task finished = await Task.WhenAny(task, Task.Delay(timeout));
            if (finished != task || task.IsCanceled)
            {
                return default(T);
            }

            return await task;
        }
    }
}
