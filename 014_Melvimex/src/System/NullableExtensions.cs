/*
 * Extension helpers on nullable and object values; IfNullReturn substitutes the alternative only
 * when the value is null.
 */
namespace System
{
    public static class NullableExtensions
    {
        public static bool IsNull(this bool? source)
        {
            return source.GetValueOrDefault();
        }

        public static object IfNullReturn(this object value, object alternative)
        {
            return value ?? alternative;
        }
    }
}
