using Melvimex.Extensions.Hosting;

namespace Melvimex.Windows.Threading
{
    /// <summary>
    /// The application host's middleware that runs a request on the thread its options ask for.
    /// </summary>
    public interface IThreadingMiddleware : IMiddleware
    {
    }
}
