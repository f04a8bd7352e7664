/*
 * Decides whether an evidence number is shown in the task pane from a multi-binding of three
 * values: the evidence type name, a dictionary from type name to EvidenceType, and a global
 * boolean flag. A wrong count, or any missing or mistyped value, returns null. A listed type with
 * HasOwnSettings uses its own style's ShowNumberInTaskPane, and every other type follows the
 * global flag.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// Converts Evidence type number to visibility.
    /// </summary>
    [ValueConversion(typeof(object), typeof(Visibility))]
    public class EvidenceTypeNumberToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts the specified values.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Length != 3)
            {
                return null;
            }

            var evidenceType = values[0] as string;
            var nameToTypeLookup = values[1] as Dictionary<string, EvidenceType>;
            var showNumberInTaskPane = values[2] as bool?;
            if (showNumberInTaskPane == null || evidenceType == null || nameToTypeLookup == null)
            {
                return null;
            }

            if (nameToTypeLookup.ContainsKey(evidenceType) && nameToTypeLookup[evidenceType].HasOwnSettings)
            {
                // Hidden, not Collapsed, so the number keeps its layout space when it is not
                // shown.
                return nameToTypeLookup[evidenceType].Style.ShowNumberInTaskPane ? Visibility.Visible : Visibility.Hidden;
            }
            return showNumberInTaskPane.Value ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Converts the back.
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
