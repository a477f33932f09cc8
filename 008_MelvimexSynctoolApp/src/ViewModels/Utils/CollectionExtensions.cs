using System.Collections.Generic;

namespace Melvimex.Synctool.App
{
    /// <summary>
    /// AddRange for the view models' ObservableCollections (the worker's LinqExtensions.AddRange takes a HashSet).
    /// </summary>
    internal static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
