using System;
using System.Linq;

namespace JalneTro.Shared.Enum
{
    /// <summary>
    /// Reads enum members through the text of their <see cref="StringValueAttribute"/>.
    /// </summary>
    public static class StringEnum
    {
        /// <summary>
        /// The member's StringValue, or null when it has none.
        /// </summary>
        public static string GetStringValue(System.Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var attribute = (StringValueAttribute)field?.GetCustomAttributes(typeof(StringValueAttribute), false).FirstOrDefault();
            return attribute?.Value;
        }

        /// <summary>
        /// The member of enumType whose StringValue is stringValue, or null when none is.
        /// </summary>
        public static object Parse(Type enumType, string stringValue, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return System.Enum.GetValues(enumType).Cast<System.Enum>()
                .FirstOrDefault(value => string.Equals(GetStringValue(value), stringValue, comparison));
        }
    }
}
