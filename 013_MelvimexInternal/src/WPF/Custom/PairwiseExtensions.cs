using System;
using System.Collections.Generic;

namespace Melvimex.Internal.WPF.Custom
{
    public static class PairwiseExtensions
    {
        /// <summary>
        /// Applies the selector to each item and the one after it, in order: n items give n - 1 results.
        /// </summary>
        public static IEnumerable<TResult> Pairwise<T, TResult>(this IEnumerable<T> source, Func<T, T, TResult> selector)
        {
            using (var enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    yield break;

                var previous = enumerator.Current;
                while (enumerator.MoveNext())
                {
                    yield return selector(previous, enumerator.Current);
                    previous = enumerator.Current;
                }
            }
        }
    }
}
