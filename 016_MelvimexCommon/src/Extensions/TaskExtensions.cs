namespace Melvimex.Common.Extensions
{
    #region References
    using System.Threading.Tasks;
    #endregion

    public static class TaskExtensions
    {
        /// <summary>
        /// Lets a task run on without being awaited. A fault is observed here, so it is not raised
        /// later as an unobserved task exception.
        /// </summary>
        public static void Forget(this Task task)
        {
            task?.ContinueWith(t => _ = t.Exception, TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
