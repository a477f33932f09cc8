using System.Threading;
using Melvimex.Extensions.Hosting;

namespace Melvimex.Windows.Threading
{
    /// <summary>
    /// Runs the rest of the request on the UI thread (RunOnUIThread: sent to the synchronization
    /// context the add-in was set up on, and waited for), on a pool thread (QueueUserWorkItem: not
    /// waited for), or else on the calling thread. Without a UI context, or when already on it, the
    /// request runs on the calling thread.
    /// </summary>
    internal class ThreadingMiddleware : IThreadingMiddleware
    {
        private readonly SynchronizationContext _uiContext;

        public ThreadingMiddleware(SynchronizationContext uiContext)
        {
            _uiContext = uiContext;
        }

        public void Invoke(RequestContext context, RequestDelegate next)
        {
            if (context.Options?.RunOnUIThread == true && _uiContext != null && SynchronizationContext.Current != _uiContext)
            {
                _uiContext.Send(_ => next(context), null);
            }
            else if (context.Options?.QueueUserWorkItem == true)
            {
                ThreadPool.QueueUserWorkItem(_ => next(context));
            }
            else
            {
                next(context);
            }
        }
    }
}
