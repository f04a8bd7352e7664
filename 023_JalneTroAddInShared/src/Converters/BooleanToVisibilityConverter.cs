using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JalneTro.AddIn.Shared.Converters
{
    /// <summary>
    ///     Converter that converts values to <see cref="Visibility" />.
    ///     If all values are <value>true</value> the resulting visibility will be <see cref="Visibility.Visible" />.
    ///     If all values are <value>false</value> the resulting visibility will be <see cref="Visibility.Collapsed" />.
    /// </summary>
    public class BooleanToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        ///     Converts boolean values into visibility information <see cref="Visibility" />.
        ///     If all values are <value>true</value> the resulting visibility will be <see cref="Visibility.Visible" />.
        ///     If all values are <value>false</value> the resulting visibility will be <see cref="Visibility.Collapsed" />.
        /// </summary>
        /// <param name="values">The values produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // return value
            var retVal = Visibility.Visible;

            // generic mechanism to correct several bound values
            if (System.Convert.ToString(parameter).ToLower() == "and")
            {
                // With "and" (any casing), a single parsed false collapses the element; an empty
                // values array stays visible.
                if (values.Any(t =>
                {
                    bool parsed;
                    // A value that does not parse as a boolean (null, text, a number) counts as
                    // not false here, so it never collapses the element on its own.
                    return bool.TryParse(System.Convert.ToString(t), out parsed) && !parsed;
                }))
                {
                    retVal = Visibility.Collapsed;
                }
            }
            else
            {
                // Any other parameter, including null, is the "or" rule: collapse only when every
                // value parses as false. An empty values array satisfies All, so it collapses.
                if (values.All(t =>
                {
                    bool parsed;
                    return bool.TryParse(System.Convert.ToString(t), out parsed) && !parsed;
                }))
                {
                    retVal = Visibility.Collapsed;
                }
            }

            // The only outcomes are Visible and Collapsed; Hidden is never returned.
            return retVal;
        }

        /// <summary>
        ///     Not implemented
        /// </summary>
        /// <param name="values">Not implemented</param>
        /// <param name="targetType">Not implemented</param>
        /// <param name="parameter">Not implemented</param>
        /// <param name="culture">Not implemented</param>
        public object[] ConvertBack(object values, Type[] targetType, object parameter, CultureInfo culture)
        {
            // not implemeneted, should not be used
            throw new NotImplementedException();
        }
    }
}
