namespace Melvimex.Common.Extensions
{
    #region References
    using System.Collections.Generic;
    using System.Linq;
    #endregion

    public static class EnumerableExtensions
    {
        public static HashSet<T> ToSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        /// <summary>
        /// The items in reverse order when reverse is true, else as they are.
        /// </summary>
        public static IEnumerable<T> ConditionalReverse<T>(this IEnumerable<T> source, bool reverse)
        {
            return reverse ? source.Reverse() : source;
        }
    }
}
