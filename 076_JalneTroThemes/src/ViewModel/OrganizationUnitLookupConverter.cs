using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace JalneTro.Themes.ViewModel
{
    /// <summary>
    /// Shows a semicolon-separated list of organization unit ids by the units' names.
    /// </summary>
    public class OrganizationUnitLookupConverter : IValueConverter
    {
        public IDictionary<Guid, string> OrganizationUnits { get; set; } = new Dictionary<Guid, string>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Ids that are not known units are shown as they are.
            return string.Join("; ", (value as string ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => Guid.TryParse(id, out var guid) && OrganizationUnits.TryGetValue(guid, out var name) ? name : id));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
