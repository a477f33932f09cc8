/*
 * General-purpose extension methods over sequences, dictionaries, lists and strings. The
 * Dictionary<string, object> getters read loosely typed maps whose nested values are ArrayList or
 * dictionary objects. They return null when a key is absent or its value has another type.
 * FlatSelect, SelectFromMap, ToEnumerable, WhereNot and the other Where-based helpers are lazy, so
 * their delegates run only when the result is enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Melvimex.Synctool.Worker.Extensions
{
    public static class LinqExtensions
    {
        internal static TValue GetOrElse<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue)
        {
            if (!source.TryGetValue(key, out var value))
            {
                value = defaultValue;
            }

            return value;
        }

        /// <summary>
        /// ToList forces every Add to run at once. A returned bool is false where the item was
        /// already in the set, so adding [1,1] to an empty set gives [true,false].
        /// </summary>
        public static IEnumerable<bool> AddRange<T>(this HashSet<T> source, IEnumerable<T> data) =>
            data.Select(source.Add).ToList();

        /// <summary>
        /// A null source yields false, because the lifted comparison of null with 0 is false.
        /// </summary>
        public static bool Contains(this string source, string toCheck, StringComparison comp) =>
            source?.IndexOf(toCheck, comp) >= 0;

        /// <summary>
        /// Keeps the first item met for each key, in order of first appearance.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) =>
            source.GroupBy(keySelector).Select(g => g.First());

        /// <summary>
        /// When no key matches, FirstOrDefault gives a default pair, so the result is default(V).
        /// </summary>
        public static V Find<K, V>(this Dictionary<K, V> map, Func<K, bool> keyPred) =>
            map.FirstOrDefault(kv => keyPred.Invoke(kv.Key)).Value;

        /// <summary>
        /// Unlike LINQ's FirstOrDefault, the caller picks the fallback. The source may be
        /// enumerated twice.
        /// </summary>
        public static T FirstOrDefault<T>(this IEnumerable<T> source, T defaultValue)
        {
            if (source.Any())
            {
                return source.First();
            }

            return defaultValue;
        }
        
        /// <summary>
        /// Drops every result equal to default(TResult). For value types this removes zeros and
        /// false as well as nulls.
        /// </summary>
        public static IEnumerable<TResult> FlatSelect<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) =>
            source.Select(selector).Where(v => !EqualityComparer<TResult>.Default.Equals(v, default));

        public static IEnumerable<TResult> FlatSelect<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, Func<TResult, bool> isNull) =>
            source.Select(selector).Where(v => !isNull(v));

        public static string FirstLine(this string source) =>
            source.Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries).WhereNot(s => s == "").First() ?? "";

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T value in source)
            {
                action(value);
            }
        }

        /// <summary>
        /// Null keys are screened out first, because ContainsKey throws for them.
        /// </summary>
        public static V Get<K, V>(this Dictionary<K, V> map, K key) =>
            (key != null && map.ContainsKey(key) ? map[key] : default);

        public static bool? GetBool(this Dictionary<string, object> map, string key) =>
            map.Get(key) is bool td ? td : (bool?)null;

        /// <summary>
        /// The value must be an ArrayList whose items are all string-keyed dictionaries, since Cast
        /// throws on any other item type.
        /// </summary>
        public static List<Dictionary<string, object>> GetListArray(this Dictionary<string, object> map, string key) =>
            map.GetValue<string, object, ArrayList>(key).Cast<Dictionary<string, object>>().ToList();

        public static Dictionary<string, object> GetMap(this Dictionary<string, object> map, string key) =>
            map.GetValue<string, object, Dictionary<string, object>>(key);

        public static string GetString(this Dictionary<string, object> map, string key) =>
            map.GetValue<string, object, string>(key);

        public static List<string> GetStringArray(this Dictionary<string, object> map, string key) =>
            map.GetValue<string, object, ArrayList>(key).Cast<string>().ToList();

        /// <summary>
        /// The as-conversion turns both a missing key and a value of another type into null.
        /// </summary>
        public static T GetValue<K, V, T>(this Dictionary<K, V> map, K key) where T : class =>
            map.Get(key) as T;

        /// <summary>
        /// Swaps the value with its predecessor and returns its old index, or null when the value
        /// is absent or already first. For example, [a,b,c] with c becomes [a,c,b] and returns 2.
        /// </summary>
        public static int? MoveDown<T>(this List<T> source, T value)
        {
            int indx = source.IndexOf(value);
            if (indx > 0 && indx <= source.Count - 1)
            {
                source.RemoveAt(indx);
                source.Insert(indx - 1, value);
                return indx;
            }

            return null;
        }

        /// <summary>
        /// Swaps the value with its successor and returns its old index, or null when the value is
        /// absent or already last. For example, [a,b,c] with a becomes [b,a,c] and returns 0.
        /// </summary>
        public static int? MoveUp<T>(this List<T> source, T value)
        {
            int indx = source.IndexOf(value);
            if (indx >= 0 && indx < source.Count - 1)
            {
                source.RemoveAt(indx);
                source.Insert(indx + 1, value);
                return indx;
            }

            return null;
        }

        /// <summary>
        /// Keys missing from the mapper are skipped rather than throwing.
        /// </summary>
        public static IEnumerable<TValue> SelectFromMap<TKey, TValue>(this IEnumerable<TKey> source, IDictionary<TKey, TValue> mapper)
        {
            foreach (TKey value in source)
            {
                if (mapper.ContainsKey(value))
                {
                    yield return mapper[value];
                }
            }
        }

        public static IEnumerable<TResult> SelectNotNull<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector) =>
            source.Select(selector).WhereNotNull();
        
        /// <summary>
        /// Empty pieces are dropped, so "a,,b" split on "," gives ["a","b"].
        /// </summary>
        public static string[] Split(this string source, string splitString) =>
            source.Split(new [] {splitString}, StringSplitOptions.RemoveEmptyEntries);

        public static string Stringify(this IEnumerable<string> source, string seperator) => string.Join(seperator, source);
        public static string Stringify(this IEnumerable<string> source)                   => string.Join("", source);

        /// <summary>
        /// Wraps one object as a sequence, and null gives an empty sequence.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T obj)
        {
            if (obj != null)
            {
                yield return obj;
            }
        }

        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> pred) =>
            source.Where(i => !pred(i));
        
        public static IEnumerable<string> WhereNotEmpty(this IEnumerable<string> source) =>
            source.Where(i => !string.IsNullOrWhiteSpace(i));

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source) =>
            source.Where(i => i != null);
        
        /// <summary>
        /// Falls back to the whole source when no item matches, so the result is empty only when
        /// the source is.
        /// </summary>
        public static IEnumerable<T> WhereOrAll<T>(this IEnumerable<T> source, Func<T, bool> pred) =>
            source.Any(pred) ? source.Where(pred) : source;
    }
}
