using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// converter that converts a string to visibility
    /// in case it has content visibility = visible
    /// otherwise visibility = hidden
    /// </summary>
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class EvidenceNotesToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">string</param>
        /// <param name="targetType">visibility</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>objects</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string, empty and whitespace-only values all give Hidden, which keeps the
            // layout space unlike Collapsed.
            if (string.IsNullOrWhiteSpace(value as string))
            {
                return Visibility.Hidden;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Convert
        /// </summary>
        /// <param name="value">visibility</param>
        /// <param name="targetType">string</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>object</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a visibility cannot be turned back into notes text.
            throw new NotSupportedException();
        }

        #endregion
    }
}
