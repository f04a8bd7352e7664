using System;
using System.Linq;

namespace AddressProvider.DynamicsNavisionAddressProvider
{
    internal static class DumpExtension
    {
        /// <summary>
        /// The object's public properties, one "Name: value" a line, for the debug log.
        /// </summary>
        internal static string ToDump(this object value)
        {
            return string.Join(Environment.NewLine, value.GetType().GetProperties().Select(p => $"{p.Name}: {p.GetValue(value, null)}"));
        }
    }
}
