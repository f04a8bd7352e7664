/*
 * Keeps a list of menu entries, each a ListBoxItem whose text is the header and whose Tag holds
 * the caller's object. A mouse press on an entry first raises PreviewSelection with cancellable
 * args. Only if no handler cancels is the entry selected, and its Selected handler then raises
 * ItemSelected. The other methods select an entry by position or by displayed text, rename the
 * selected entry, or clear the list.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneTro.Shell.Views
{
    public partial class MenuListViewPanel : UserControl
    {
        public event CancelEventHandler PreviewSelection;
        public event RoutedEventHandler ItemSelected;

        public MenuListViewPanel()
        {
            InitializeComponent();
        }

        #region Methods

        public ListBoxItem AddListBoxViewItem(string header, object sender)
        {
            var item = new ListBoxItem { Content = header, Tag = sender };
            item.PreviewMouseDown += item_PreviewMouseDown;
            // The Tag, not the ListBoxItem, is passed as the sender, so ItemSelected handlers
            // receive the object given to AddListBoxViewItem.
            item.Selected += (obj, args) =>
            {
                if (ItemSelected != null)
                {
                    var listItem = obj as ListBoxItem;
                    if (listItem != null)
                        ItemSelected(listItem.Tag, args);
                }
            };
            list.Items.Add(item);
            return item;
        }

        void item_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var eArgs = new CancelEventArgs();

            if (PreviewSelection != null)
                PreviewSelection(this, eArgs);

            if (!eArgs.Cancel)
            {
                var item = sender as ListBoxItem;
                if (item != null)
                    item.IsSelected = true;
            }
            else
            {
                // Marking the press handled when a handler cancels keeps the item's own mouse
                // handling from selecting it, so the current selection stays.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Renames only the selected entry; with nothing selected it does nothing.
        /// </summary>
        public void SetCurrentItemHeader(string header)
        {
            var item = list.SelectedItem as ListBoxItem;
            if (item != null)
                item.Content = header;
        }

        /// <summary>
        /// With three entries the first is selected and true returned; with none, any selection is
        /// cleared and false returned.
        /// </summary>
        public bool SelectFirstItem()
        {
            var hasItems = list.Items.Count > 0;
            if (hasItems)
            {
                list.SelectedItem = list.Items[0];
                return hasItems;
            }
            else
            {
                Unselect();
                return hasItems;
            }
        }

        public bool SelectItemByName(string name)
        {
            var found = false;

            if (list.Items.Count > 0)
            {
                foreach (var item in list.Items)
                {
                    var listItem = item as ListBoxItem;
                    // The first entry whose text equals the name wins, so duplicate headers select
                    // the earliest; with no match the selection is left as it was.
                    if (listItem != null && Convert.ToString(listItem.Content) == name)
                    {
                        list.SelectedItem = item;
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        public void Unselect()
        {
            list.SelectedItem = null;
        }

        public void ClearItems()
        {
            list.Items.Clear();
        }

        #endregion
    }
}
