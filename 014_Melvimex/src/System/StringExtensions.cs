/*
 * Splits a string lazily into consecutive pieces of at most a given length.
 */
namespace System
{
    using System.Collections.Generic;

    public static class StringExtensions
    {
        public static IEnumerable<string> Chunk(this string source, int maxChunkSize)
        {
            for (int i = 0; i < source.Length; i += maxChunkSize)
            {
                // The last piece takes the remainder: 'abcdefg' with size 3 gives 'abc', 'def',
                // 'g'; an empty string yields nothing.
                yield return source.Substring(i, Math.Min(maxChunkSize, source.Length - i));
            }
        }
    }
}
