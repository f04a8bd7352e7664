using System;
using System.Globalization;
using System.Windows.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// converter that converts a string to a bool
    /// in case it has content the result is true
    /// otherwise false
    /// </summary>
    [ValueConversion(typeof(string), typeof(bool))]
    public class EvidenceHasNotesConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">string</param>
        /// <param name="targetType">bool</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>objects</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string, empty and whitespace-only values all count as having no notes.
            if (string.IsNullOrWhiteSpace(value as string))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">bool</param>
        /// <param name="targetType">string</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a bool cannot be turned back into notes text.
            throw new NotSupportedException();
        }

        #endregion
    }
}
