using System;
using System.ComponentModel;

namespace Garveno.Translate
{
    public static class EnumExtension
    {
        /// <summary>The value's Description attribute, else its name.</summary>
        public static string GetEnumDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// The value whose EnumMember value (as the content API sends it) or name matches the code,
        /// ignoring case; the default value when none does.
        /// </summary>
        public static T ToEnum<T>(this string code) where T : struct, Enum
        {
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(SyneRex.ContentApi.Helper.EnumExtension.ToEnumMemberAttrValue(value), code, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(value.ToString(), code, StringComparison.OrdinalIgnoreCase))
                    return value;
            }
            return default(T);
        }
    }
}
