/*
 * Measures how deeply a TreeViewItem is nested by climbing the WPF visual tree through the items
 * that enclose it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalneTro.AddIn.Shared.Extensions
{
    public static class TreeViewItemExtensions
    {
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // Returns on the first pass with one more than the parent's depth, so a child of a
            // top-level item gets 1.
            while ((parent = item.GetParent()) != null)
            {
                return parent.GetDepth() + 1;
            }

            return 0;
        }

        private static TreeViewItem GetParent(this TreeViewItem item)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(item);

            // Skips the visuals between items; reaching the TreeView stops the climb and the cast
            // gives null, so GetDepth returns 0.
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as TreeViewItem;
        }
    }
}
