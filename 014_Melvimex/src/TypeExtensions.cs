/*
 * Decides whether a type is a primitive, an enum, a string or one of a few fixed value types, and
 * treats Nullable<T> as simple when T is simple.
 */
using System;
using Melvimex.Security;

namespace Melvimex
{
    public static class TypeExtensions
    {
        internal static bool IsNullableType(Type t)
        {
            Type? u = Nullable.GetUnderlyingType(t);
            // The recursion with IsSimpleType ends here because non-nullable types give null. For
            // example, int? unwraps to int, which is primitive.
            return (u != null) && IsSimpleType(u);
        }

        public static bool IsSimpleType(this Type type )
        { 
            return type.IsPrimitive  
                || type.IsEnum 
                || type.Equals(typeof(string))
                || type.Equals(typeof(decimal))
                || type.Equals(typeof(DateTime))
                || type.Equals(typeof(DateTimeOffset))
                || type.Equals(typeof(TimeSpan))
                || type.Equals(typeof(Guid))
                || IsNullableType(type);
        }
    }
}
