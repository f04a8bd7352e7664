/*
 * Provides the GroupBy and OrderBy attached properties. They configure grouping and sorting on the
 * default collection view of an ItemsControl's ItemsSource. Setting either one subscribes the
 * control to ItemsSource changes and reapplies both settings, so they also hold for a replaced
 * source. OrderBy lists semicolon-separated entries, each a property name optionally followed by a
 * comma and ASC or DESC.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalneTro.Utilities
{
    public static class CollectionViewHelper
    {
        /// <summary>
        /// Any change to this value calls ItemAdded, which subscribes the control and applies the
        /// settings immediately.
        /// </summary>
        public static DependencyProperty GroupByProperty = DependencyProperty.RegisterAttached(
        "GroupBy",
        typeof(string),
        typeof(CollectionViewHelper),
        new PropertyMetadata(ItemAdded));

        /// <summary>
        /// Targets that are not ItemsControls are ignored. Removing the handler before adding it
        /// keeps exactly one subscription per control, even when both properties are set or changed
        /// repeatedly.
        /// </summary>
        public static void ItemAdded(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is ItemsControl ic)
            {
                var prop = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ItemsControl));
                if (prop != null)
                {
                    prop.RemoveValueChanged(ic, ItemsControlItemSourceChanged);
                    prop.AddValueChanged(ic, ItemsControlItemSourceChanged);
                }

                // Applies the settings to the current ItemsSource right away, without waiting for
                // it to change.
                ItemsControlItemSourceChanged(ic, EventArgs.Empty);
            }
        }

        private static void ItemsControlItemSourceChanged(object sender, EventArgs e)
        {
            var itemsControl = sender as ItemsControl;

            var view = CollectionViewSource.GetDefaultView(itemsControl.ItemsSource);

            // The default view is null when ItemsSource is null, and then nothing is configured.
            if (view != null)
            {
                var groupBy = GetGroupBy(itemsControl);
                var orderBy = GetOrderBy(itemsControl);

                // An empty or unset GroupBy leaves existing group descriptions in place rather
                // than clearing them. OrderBy behaves the same way.
                if (!string.IsNullOrEmpty(groupBy))
                {
                    view.GroupDescriptions.Clear();
                    view.GroupDescriptions.Add(new PropertyGroupDescription(groupBy));
                }

                if (!string.IsNullOrEmpty(orderBy))
                {
                    view.SortDescriptions.Clear();

                    // For example, "Title;Date,DESC" sorts by Title ascending, then Date
                    // descending. "Date,desc" and "Title, DESC" throw, because the direction must
                    // match exactly. "A,B,C" also throws, because it has too many parts.
                    foreach (var item in orderBy.Split(';'))
                    {
                        var dir = ListSortDirection.Ascending;
                        var orderByParts = item.Split(',');
                        if (orderByParts.Length == 2)
                        {
                            switch (orderByParts[1])
                            {
                                case "ASC":
                                    dir = ListSortDirection.Ascending;
                                    break;
                                case "DESC":
                                    dir = ListSortDirection.Descending;
                                    break;
                                default:
                                    throw new InvalidOperationException("Sorting is not correctly specified");
                            }
                        }
                        else if (orderByParts.Length != 1)
                        {
                            throw new InvalidOperationException("Sorting is not correctly specified");
                        }

                        view.SortDescriptions.Add(new SortDescription(orderByParts[0], dir));
                    }
                }
            }
        }

        public static void SetGroupBy(DependencyObject obj, string value)
        {
            obj.SetValue(GroupByProperty, value);
        }

        public static string GetGroupBy(DependencyObject obj)
        {
            return (string)obj.GetValue(GroupByProperty);
        }

        public static DependencyProperty OrderByProperty = DependencyProperty.RegisterAttached(
        "OrderBy",
        typeof(string),
        typeof(CollectionViewHelper),
        new PropertyMetadata(ItemAdded));

        public static void SetOrderBy(DependencyObject obj, string value)
        {
            obj.SetValue(OrderByProperty, value);
        }

        public static string GetOrderBy(DependencyObject obj)
        {
            return (string)obj.GetValue(OrderByProperty);
        }
    }
}
