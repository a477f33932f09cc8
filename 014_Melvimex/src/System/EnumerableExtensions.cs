using System.Collections.Generic;

namespace System
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item, in order.
        /// </summary>
        public static void Map<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The position of the first item that matches, or -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            int index = 0;
            foreach (T item in source)
            {
                if (predicate(item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        /// <summary>
        /// Whether any item matches; a null source has none.
        /// </summary>
        public static bool IsAny<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            if (source == null)
            {
                return false;
            }

            foreach (T item in source)
            {
                if (predicate(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The items the predicate rejects.
        /// </summary>
        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            foreach (T item in source)
            {
                if (!predicate(item))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Hands the whole sequence to the transformation and returns its result.
        /// </summary>
        public static IEnumerable<TResult> Transform<T, TResult>(this IEnumerable<T> source, Func<IEnumerable<T>, IEnumerable<TResult>> transformation)
        {
            return transformation(source);
        }

        /// <summary>
        /// Adds the item only when the collection does not hold it yet; true when it was added.
        /// </summary>
        public static bool TryAdd<T>(this ICollection<T> collection, T item)
        {
            if (collection.Contains(item))
            {
                return false;
            }

            collection.Add(item);
            return true;
        }
    }
}
