using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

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
            foreach (var field in typeof(T).GetFields().Where(f => f.IsLiteral))
            {
                var member = (EnumMemberAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute));
                if (string.Equals(member?.Value, code, StringComparison.OrdinalIgnoreCase) || string.Equals(field.Name, code, StringComparison.OrdinalIgnoreCase))
                    return (T)field.GetValue(null);
            }
            return default(T);
        }
    }
}
