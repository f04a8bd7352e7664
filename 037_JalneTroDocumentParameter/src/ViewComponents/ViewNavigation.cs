/*
 * Keeps an ordered breadcrumb list of visited views and pairs each built WPF control with its
 * binding key. Revisiting a point cuts the breadcrumb back to it. WpfViewItem is the entry type
 * stored in ViewContainer.WpfElements and used when scripts push values into controls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using WindowsBase = System.Windows;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class ViewNavigation
    {
        public ViewNavigation()
        {
            NavigationPoints = new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// Each pair holds a navigation point id and its label, kept in the order they were
        /// visited.
        /// </summary>
        public List<KeyValuePair<string, string>> NavigationPoints { get; set; }

        /// <summary>
        /// Adds the navigation point and removes the navigation points which come after it (if it is already contained)
        /// </summary>
        public void AddNavigationPoint(string navigationPointId, string navigationPointLabel)
        {
            // When no point has this id, FirstOrDefault returns the default pair, with a null key
            // and value, and the point is appended.
            var startAfterPoint = NavigationPoints.FirstOrDefault(x => x.Key == navigationPointId);
            if (startAfterPoint.Equals(default(KeyValuePair<string, string>)))
            {
                NavigationPoints.Add(new KeyValuePair<string, string>(navigationPointId, navigationPointLabel));
            }
            else
            {
                // For an id already present, the list is cut just after it and the stored label is
                // kept. For example, A, B, C followed by adding B gives A, B.
                var index = NavigationPoints.IndexOf(startAfterPoint);
                // GetRange makes a new list, so references to the old NavigationPoints list do not
                // see the cut.
                NavigationPoints = NavigationPoints.GetRange(0, index + 1);
            }
        }
    }

    public class WpfViewItem
    {
        /// <summary>
        /// Items built with this constructor have a null BaseControl, so radio injection leaves
        /// them unchecked.
        /// </summary>
        public WpfViewItem(IInputElement uiControl, string binding)
        {
            this.UiControl = uiControl;
            this.Binding = binding;
        }

        public WpfViewItem(BaseControl baseViewComponent, WindowsBase.UIElement uiControl)
        {
            this.UiControl = uiControl;
            this.BaseControl = baseViewComponent;
            // The binding is copied from the control's Bind when the item is created; later
            // changes to Bind do not reach it.
            this.Binding = BaseControl.Bind;
        }

        public IInputElement UiControl { get; private set; }

        public BaseControl BaseControl { get; private set; }

        public string Binding { get; set; }
    }
}
