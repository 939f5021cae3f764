using System;
using System.Runtime.Serialization;

namespace SyneRex.ContentApi.Helper
{
    public static class EnumExtension
    {
        /// <summary>
        /// The code the API uses for an enum value: its EnumMember value, else its name.
        /// </summary>
        public static string ToEnumMemberAttrValue(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (EnumMemberAttribute)Attribute.GetCustomAttribute(field, typeof(EnumMemberAttribute));
            return attribute?.Value ?? value.ToString();
        }
    }
}
