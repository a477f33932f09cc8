using System.Collections.Generic;
using System.Threading.Tasks;

namespace System
{
    /// <summary>
    /// The awaited form of EnumerableExtensions.Map.
    /// </summary>
    public static class EnumerableAsyncExtensions
    {
        /// <summary>
        /// Runs the work on each item in order; each finishes before the next starts.
        /// </summary>
        public static async Task MapAsync<T>(this IEnumerable<T> source, Func<T, Task> work)
        {
            foreach (T item in source)
            {
                await work(item);
            }
        }
    }
}
