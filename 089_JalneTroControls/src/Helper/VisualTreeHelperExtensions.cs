using System.Windows;
using System.Windows.Media;

namespace JalneTro.Controls.Helper
{
    public static class VisualTreeHelperExtensions
    {
        /// <summary>
        /// Finds the nearest ancestor of type T, through the visual tree, or the logical tree for
        /// elements that are not visuals (such as a Run); null when there is none.
        /// </summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = child is Visual ? VisualTreeHelper.GetParent(child) : LogicalTreeHelper.GetParent(child);
            if (parent == null)
            {
                return null;
            }

            return parent as T ?? parent.TryFindParent<T>();
        }

        /// <summary>
        /// Applies the templates of the element and of everything beneath it, so that an element
        /// that is never shown gets its whole visual tree (e.g. before it is rendered to a bitmap).
        /// </summary>
        public static void ForceTreeGeneration(this FrameworkElement element)
        {
            element.ApplyTemplate();
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                (VisualTreeHelper.GetChild(element, i) as FrameworkElement)?.ForceTreeGeneration();
            }
        }
    }
}
