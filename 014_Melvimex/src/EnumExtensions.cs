using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;

namespace Melvimex
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The struct constraint admits non-enum structs, hence the runtime check and
        /// ArgumentException.
        /// </summary>
        public static string GetDescription<T>(this T enumerationValue) where T : struct
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            //Tries to find a DescriptionAttribute for a potential friendly name
            //for the enum
            MemberInfo[] memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                // Inherited attributes are ignored, and only the first match is used.
                object[] attrs = memberInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    //Pull out the description value
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            //If we have no description attribute, just return the ToString of the enum
            return enumerationValue.ToString();
        }

        /// <summary>
        /// Same lookup as GetDescription, but for the EnumMemberAttribute name used in
        /// serialization.
        /// </summary>
        public static string GetEnumMemberValue<T>(this T enumerationValue)
            where T : struct
        {
            Type type = enumerationValue.GetType();
            if (!type.IsEnum)
            {
                throw new ArgumentException("EnumerationValue must be of Enum type", "enumerationValue");
            }

            //Tries to find a EnumValue for MemberValue for the enum
            MemberInfo[] memberInfo = type.GetMember(enumerationValue.ToString());
            if (memberInfo != null && memberInfo.Length > 0)
            {
                object[] attrs = memberInfo[0].GetCustomAttributes(typeof(EnumMemberAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    //Pull out the enum member value
                    return ((EnumMemberAttribute)attrs[0]).Value;
                }
            }
            //If we have no enum member attribute, just return the ToString of the enum
            return enumerationValue.ToString();
        }

    }
}
