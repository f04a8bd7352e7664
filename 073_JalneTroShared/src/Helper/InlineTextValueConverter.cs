using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Aggregates multiple string values into a concatenated one
    /// </summary>
    public class InlineTextValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Concatenates a sequence of strings
        /// </summary>
        /// <remarks>
        /// the tokens are always concatenated in the following form: {param[1] + value[1] + param[2] + param[3] + value[2] + param[4]}
        /// </remarks>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var builder = new StringBuilder();
            // The parameter must be a string of prefix|suffix pairs. A non-string throws
            // InvalidCastException, and null throws NullReferenceException.
            var tokens = ((string)parameter).Split('|');

            // Value i uses tokens 2i and 2i+1. "Name: |, |Age: |" with ["Ann","30"] gives "Name:
            // Ann, Age: 30". Values beyond the pairs are ignored, and the token count must be
            // even.
            for (int i = 0, j = 0; i < values.Length && j < tokens.Length; i++, j += 2)
            {
                // A null, non-string or blank value drops its prefix and suffix too.
                if (!(values[i] is string currentValue) || string.IsNullOrWhiteSpace(currentValue)) 
                    continue;
                builder.Append(tokens[j]);
                builder.Append(currentValue);
                builder.Append(tokens[j + 1]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Not supported
        /// </summary>
        /// <exception cref="NotSupportedException">always thrown</exception>
        /// <returns>n.a.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
