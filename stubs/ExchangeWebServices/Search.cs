// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data), which no registry serves:
// property definitions, property sets, views and the search filters, which the stand-in service
// applies to the values of its folders and items.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum BasePropertySet { IdOnly, FirstClassProperties }

    public enum DefaultExtendedPropertySet { PublicStrings }

    public enum MapiPropertyType { String }

    public enum LogicalOperator { And, Or }

    public abstract class PropertyDefinitionBase
    {
        internal abstract object GetValue(object owner);
    }

    public class PropertyDefinition : PropertyDefinitionBase
    {
        private readonly Func<object, object> getter;

        internal PropertyDefinition(Func<object, object> getter)
        {
            this.getter = getter;
        }

        internal override object GetValue(object owner) => getter(owner);
    }

    public class ExtendedPropertyDefinition : PropertyDefinitionBase
    {
        private readonly DefaultExtendedPropertySet propertySet;
        private readonly MapiPropertyType mapiType;

        public ExtendedPropertyDefinition(DefaultExtendedPropertySet propertySet, string name, MapiPropertyType mapiType)
        {
            this.propertySet = propertySet;
            Name = name;
            this.mapiType = mapiType;
        }

        public string Name { get; }

        internal bool Matches(ExtendedPropertyDefinition other) => other.propertySet == propertySet && other.Name == Name && other.mapiType == mapiType;

        internal override object GetValue(object owner) => ((Item)owner).ExtendedProperties.FirstOrDefault(p => Matches(p.PropertyDefinition))?.Value;
    }

    /// <summary>Taken and not applied: the stand-in returns its folders and items whole.</summary>
    public class PropertySet
    {
        public PropertySet(BasePropertySet basePropertySet, params PropertyDefinitionBase[] additionalProperties) { }

        public PropertySet(BasePropertySet basePropertySet, IEnumerable<PropertyDefinitionBase> additionalProperties) { }
    }

    public abstract class PagedView
    {
        private int pageSize;

        protected PagedView(int pageSize, int offset)
        {
            PageSize = pageSize;
            Offset = offset;
        }

        public int PageSize
        {
            get => pageSize;
            set => pageSize = value > 0 ? value : throw new ArgumentException("The value must be greater than 0.");
        }

        public int Offset { get; set; }

        public PropertySet PropertySet { get; set; }
    }

    public class ItemView : PagedView
    {
        public ItemView(int pageSize) : base(pageSize, 0) { }
    }

    public class FolderView : PagedView
    {
        public FolderView(int pageSize) : base(pageSize, 0) { }

        public FolderView(int pageSize, int offset) : base(pageSize, offset) { }

        public FolderTraversal Traversal { get; set; }
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(object owner);

        /// <summary>The property's text holds the value, case ignored.</summary>
        public class ContainsSubstring : SearchFilter
        {
            private readonly PropertyDefinitionBase propertyDefinition;
            private readonly string value;

            public ContainsSubstring(PropertyDefinitionBase propertyDefinition, string value)
            {
                this.propertyDefinition = propertyDefinition;
                this.value = value;
            }

            internal override bool Matches(object owner) =>
                propertyDefinition.GetValue(owner) is string text && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public class IsGreaterThan : SearchFilter
        {
            private readonly PropertyDefinitionBase propertyDefinition;
            private readonly object value;

            public IsGreaterThan(PropertyDefinitionBase propertyDefinition, object value)
            {
                this.propertyDefinition = propertyDefinition;
                this.value = value;
            }

            internal override bool Matches(object owner)
            {
                var actual = propertyDefinition.GetValue(owner);
                return actual != null && Comparer.Default.Compare(actual, Convert.ChangeType(value, actual.GetType(), CultureInfo.InvariantCulture)) > 0;
            }
        }

        public class SearchFilterCollection : SearchFilter
        {
            private readonly LogicalOperator logicalOperator;
            private readonly List<SearchFilter> searchFilters;

            public SearchFilterCollection(LogicalOperator logicalOperator, params SearchFilter[] searchFilters)
            {
                this.logicalOperator = logicalOperator;
                this.searchFilters = searchFilters.ToList();
            }

            internal override bool Matches(object owner) => logicalOperator == LogicalOperator.And
                ? searchFilters.All(f => f.Matches(owner))
                : searchFilters.Any(f => f.Matches(owner));
        }
    }
}
