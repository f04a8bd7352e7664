/*
 * Chooses the template for a search parameter's input from its Type text. Only "String", "Long",
 * "Boolean" and "Date" are matched, exactly and case-sensitively; Type comes from the
 * configuration and is empty when the attribute is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using AddressProvider.AbacusAddressProvider.Models;

namespace AddressProvider.AbacusAddressProvider.Views
{
    public class SearchParamTemplateSelector : DataTemplateSelector
    {
        private const string StringType = "String";
        private const string LongType = "Long";
        private const string BooleanType = "Boolean";
        private const string DateType = "Date";

        public DataTemplate StringTemplate { get; set; }

        public DataTemplate LongTemplate { get; set; }

        public DataTemplate BooleanTemplate { get; set; }

        public DataTemplate DateTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // An item that is not a SearchParamModel throws InvalidCastException, and a null item
            // throws NullReferenceException.
            switch (((SearchParamModel)item).Type)
            {
                case StringType:
                    return StringTemplate;

                case LongType:
                    return LongTemplate;

                case BooleanType:
                    return BooleanTemplate;

                case DateType:
                    return DateTemplate;
            }

            // Any other Type, including an empty one, ends here.
            throw new NotSupportedException();
        }
    }
}
