/*
 * Reflection helpers over enums. An enum value is mapped by name to its public static field, and
 * attributes declared on that field are read from it. Other helpers list an enum's values, filter
 * them by attribute, and turn ints into members. The feature code uses these to read Url and
 * FeatureVersion attributes off enum members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TempoMobile.WebClient.PCL.Attributes;

namespace TempoMobile.WebClient.PCL.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Looks up the field whose name equals the value's ToString. A value that is not exactly
        /// one named member, such as an undefined number or a combination, has no such field, and
        /// the attribute lookup then throws rather than returning null.
        /// </summary>
        public static T GetAttribute<T>(this Enum enumVal) where T : Attribute
        {
            return enumVal.GetType().GetRuntimeField(enumVal.ToString()).GetCustomAttribute<T>();
        }

        public static IEnumerable<T> GetAttributes<T>(this Enum enumVal) where T : Attribute
        {
            return enumVal.GetType().GetRuntimeField(enumVal.ToString()).GetCustomAttributes<T>();
        }

        public static bool HasAttribute<TAttribute>(this ValueType eValue) where TAttribute : Attribute
        {
            return ((TAttribute[])eValue.GetType().GetRuntimeField(eValue.ToString()).GetCustomAttributes(typeof(TAttribute), false)).Any();
        }

        public static string StringValueOf<TEnum>(this TEnum value) where TEnum : struct
        {
            var attributes = value.GetType().GetRuntimeField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // With no Description attribute the member name is returned, so a member named Foo
            // yields "Foo". More than one such attribute makes SingleOrDefault throw.
            return attributes.SingleOrDefault() is DescriptionAttribute output ? output.Description : value.ToString();
        }

        public static IEnumerable<TEnum> GetByAttribute<TEnum, TAttribute>() where TEnum : struct where TAttribute : Attribute
        {
            return ToEnumList<TEnum>().Where(value => value.HasAttribute<TAttribute>());
        }

        public static IEnumerable<TEnum> ToEnumList<TEnum>() where TEnum : struct
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>();
        }

        public static IEnumerable<int> ToValueList<TEnum>() where TEnum : struct
        {
            // The cast unboxes each value as int, so this assumes the enum's underlying type is
            // int.
            return Enum.GetValues(typeof(TEnum)).Cast<int>();
        }

        public static TEnum ConvertToEnumFromValue<TEnum>(this int value) where TEnum : struct
        {
            // Parses the decimal text of the number, so a number with no matching member still
            // yields that value without error. IsDefined below can check this first.
            return (TEnum)Enum.Parse(typeof(TEnum), value.ToString());
        }

        public static bool IsDefined<TEnum>(this int value) where TEnum : struct
        {
            return Enum.IsDefined(typeof(TEnum), value);
        }
    }
}
