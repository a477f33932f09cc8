using System.Threading.Tasks;

namespace Melvimex.Common.Extensions
{
    /// <summary>
    /// Blocking waits that don't resume on the caller's context (ConfigureAwait(false)), and that
    /// rethrow the task's own exception rather than an AggregateException.
    /// </summary>
    public static class TaskWaitExtensions
    {
        public static void CFWait(this Task task)
        {
            task.ConfigureAwait(false).GetAwaiter().GetResult();
        }

        public static TResult CFWait<TResult>(this Task<TResult> task)
        {
            return task.ConfigureAwait(false).GetAwaiter().GetResult();
        }
    }
}
