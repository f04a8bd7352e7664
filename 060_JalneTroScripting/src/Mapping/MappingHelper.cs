/*
 * Static helpers for turning mapped values into typed .NET values.
 */
using System;

namespace JalneTro.Scripting.Mapping
{
    public abstract class MappingHelper
    {
        public static T GetValueFromEnum<T>(object value)
        {
            // Parses the value's string form as an enum member name or number, so the value must
            // not be null.
            return (T)Enum.Parse(typeof(T), value.ToString());
        }

        public static object GetValueAs(Type targetType, object value)
        {
            if (typeof(DateTime) == targetType)
            {
                if (value is DateTime)
                {
                    return value;
                }

                // Values that are not already DateTime are parsed from their string form, and
                // unparseable text throws here; the nullable branch below returns null instead.
                return DateTime.Parse(value.ToString());
            }

            if (typeof(DateTime?) == targetType)
            {
                if (value is DateTime)
                {
                    return value;
                }

                if (value == null)
                {
                    return null;
                }

                if (DateTime.TryParse(value.ToString(), out DateTime res))
                {
                    return res;
                }

                return null;
            }

            if (targetType == typeof(byte[]))
            {
                if (value is byte[])
                {
                    return value;
                }

                // Values that are not byte arrays are read as Base64 text; for example, "AQI="
                // becomes the two bytes 1 and 2.
                return Convert.FromBase64String(value.ToString());
            }

            // Null becomes an empty string for string targets and false for bool targets; for
            // other types, null goes straight to Convert.ChangeType.
            if (targetType == typeof(string))
            {
                if (value == null)
                {
                    return Convert.ChangeType(string.Empty, targetType);
                }
            }

            if (targetType == typeof(bool))
            {
                if (value == null)
                {
                    return Convert.ChangeType(false, targetType);
                }
            }

            return Convert.ChangeType(value, targetType);
        }

        public static T GetValueAs<T>(object value) => (T)GetValueAs(typeof(T), value);

        public static (string, string) GetProperty(string property)
        {
            // Splits at the first underscore only: "Name_Sub_X" gives ("Name", "Sub_X"), and
            // "Name" gives ("Name", null).
            var parameters = property.Split(new[] { '_' }, count: 2);
            return (parameters[0], parameters.Length == 2 ? parameters[1] : null);
        }
    }
}
