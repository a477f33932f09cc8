using Melvimex.Extensions.Hosting;

namespace Melvimex.Windows.Threading
{
    /// <summary>
    /// Runs the rest of the chain on the thread the request's <see cref="RequestOptions"/> ask for.
    /// </summary>
    public interface IThreadingMiddleware : IMiddleware
    {
    }
}
