using System.Threading;
using Melvimex.Extensions.Hosting;

namespace Melvimex.Windows.Threading
{
    /// <summary>
    /// RunOnUIThread sends the rest of the chain to the UI thread's context and waits for it;
    /// QueueUserWorkItem hands it to the thread pool and returns at once; otherwise it runs on the
    /// calling thread.
    /// </summary>
    public class ThreadingMiddleware : IThreadingMiddleware
    {
        private readonly SynchronizationContext _uiContext;

        /// <summary>
        /// The UI thread's context; null when the services were set up on a thread without one, and
        /// then UI work runs on the calling thread.
        /// </summary>
        public ThreadingMiddleware(SynchronizationContext uiContext)
        {
            _uiContext = uiContext;
        }

        public void Invoke(RequestContext context, RequestDelegate next)
        {
            var options = context.Options ?? new RequestOptions();

            if (options.RunOnUIThread && _uiContext != null && SynchronizationContext.Current != _uiContext)
            {
                _uiContext.Send(_ => next(context), null);
                return;
            }

            if (options.QueueUserWorkItem && !options.RunOnUIThread)
            {
                ThreadPool.QueueUserWorkItem(_ => next(context));
                return;
            }

            next(context);
        }
    }
}
