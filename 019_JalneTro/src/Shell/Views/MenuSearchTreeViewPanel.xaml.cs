/*
 * Builds a tree of menu entries, each a TreeViewItem with a Guid in Tag and a caller-supplied
 * DataContext, styled from the TreeViewItemStyle resource. An entry is nested under the given
 * parent, or placed at the root when parent is null. A mouse press on any entry raises
 * PreviewSelection with cancellable args so handlers can veto it.
 */
using JalneTro.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneTro.Shell.Views
{
    public partial class MenuSearchTreeViewPanel : UserControl
    {
        public MenuSearchTreeViewPanel()
        {
            InitializeComponent();
        }

        #region Methods

        public TreeViewItem AddTreeViewItem(TreeViewItem parent, string header, Guid id, object dataContext)
        {
            var item = new TreeViewItem();
            // Copying the tree's foreground makes new entries match the tree's text colour.
            item.Foreground = treeView.Foreground;
            item.Header = header;
            item.Margin = new Thickness(5, 2, 5, 5);
            item.Tag = id;
            item.DataContext = dataContext;
            item.PreviewMouseDown += subitem_PreviewMouseDown;
            item.Style = FindResource("TreeViewItemStyle") as Style;

            if (parent != null)
                parent.Items.Add(item);
            else
                treeView.Items.Add(item);

            return item;
        }

        void subitem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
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
                // A cancelled preview marks the press handled so the entry's default mouse
                // handling does not run.
                e.Handled = true;
            }
        }

        #endregion

        public event CancelEventHandler PreviewSelection;
    }
}
