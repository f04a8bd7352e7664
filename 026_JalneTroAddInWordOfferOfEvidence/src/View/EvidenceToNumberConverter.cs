/*
 * Formats the number shown for a piece of evidence from a multi-binding of three values: the
 * Evidence itself, a dictionary from evidence type name to EvidenceType, and the default
 * NumberingType. A wrong count or a mistyped value returns null, so the binding shows nothing
 * instead of failing. The evidence's type picks the numbering style, and
 * EvidenceNumberingFormatter applies it.
 */
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
    /// <summary>
    /// Converts Evidence to number.
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class EvidenceToNumberConverter : IMultiValueConverter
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

            var evidence = values[0] as Evidence;
            if (evidence == null)
            {
                return null;
            }
            var evidenceType = evidence.Type;
            var nameToTypeLookup = values[1] as Dictionary<string, EvidenceType>;
            if (nameToTypeLookup == null || !(values[2] is NumberingType))
            {
                return null;
            }
            var defaultNumbering = (NumberingType)values[2];

            // The type's own numbering is used only when its name is in the lookup and
            // HasOwnSettings is true. A type that is missing or has no own settings falls back to
            // values[2]; for example, a type "X" absent from the lookup is formatted with the
            // default numbering.
            if (nameToTypeLookup.ContainsKey(evidenceType) && nameToTypeLookup[evidenceType].HasOwnSettings)
            {
                return EvidenceNumberingFormatter.Format(evidence, nameToTypeLookup[evidenceType].Style.Numbering);
            }
            return EvidenceNumberingFormatter.Format(evidence, defaultNumbering);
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
