/*
 * Reads and writes a group box on a ribbon tab by reflection. It picks the first public property
 * whose declared type has the same full name as T.
 */
using System;
using System.Linq;
using System.Reflection;

namespace JalneTro.Ribbon
{
    public class RibbonTabAdapter
    {
        private readonly object ribbonTab;

        public RibbonTabAdapter(object ribbonTab)
        {
            this.ribbonTab = ribbonTab;
        }

        public void SetGroupBoxViewModel<T>(T viewModel)
        {
            PropertyInfo property = this.ribbonTab.GetType()
                                        .GetProperties()
                                        .FirstOrDefault(x => x.PropertyType.FullName == typeof(T).FullName);

            // Matching uses the declared type only. For example, a property typed
            // RibbonProfileGroupBox is not found when T is IProfileGroupBox, and the call throws
            // an ArgumentException.
            if (property == null)
                throw new ArgumentException("invalid interface");

            property.SetValue(this.ribbonTab, viewModel, null);
        }

        public T GetGroupBoxViewModel<T>() where T : class
        {
            PropertyInfo property = this.ribbonTab.GetType()
                                        .GetProperties()
                                        .FirstOrDefault(x => x.PropertyType.FullName == typeof(T).FullName);

            if (property == null)
                throw new ArgumentException("invalid interface");

            // The as cast returns null instead of throwing when the stored value is not a T.
            return property.GetValue(this.ribbonTab) as T;
        }
    }
}
