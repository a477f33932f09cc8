using System;
using Newtonsoft.Json;

namespace Melvimex.Communication.Api.Base
{
    /// <summary>
    /// The string enum converter provided in the newtonsoft libraries fail too easly in cases where the target type is an Enum and one of the values provided in the enum list do not exist in the enum.
    /// This makes this link brittle. If we add a value to an enum the dll's in the office plugin become incompatible and throws exceptions.
    /// </summary>
    public class TolerantStringEnumConverter : Newtonsoft.Json.Converters.StringEnumConverter
    {            
        public TolerantStringEnumConverter() : base(){}
       
        public TolerantStringEnumConverter(bool camelCaseText) : base(camelCaseText) {}

        /// <summary>
        /// A failed read falls back to null or to the first declared member. That makes each enum's
        /// member at value zero the value used for unknown input.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // If anything fails here, return null for nullable types, otherwise the first enum value
            try { return base.ReadJson(reader, objectType, existingValue, serializer); } 
            catch{ 
                if(IsNullable(objectType)){
                    return null;
                }
                // For a non-nullable enum this returns index 0 of GetEnumValues, which is sorted
                // by numeric value. Adding a member with a lower value changes this fallback.
                return objectType.GetEnumValues().GetValue(0);
            }
        }

        private static bool IsNullable(Type t)
        {
            // A null Type, a reference type or a Nullable<T> counts as able to take null.
            return t == null || !t.IsValueType || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>);
        }
    }
}
