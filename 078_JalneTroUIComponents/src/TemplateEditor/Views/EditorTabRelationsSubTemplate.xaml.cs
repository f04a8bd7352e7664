/*
 * User control for sub-template relations that applies the active theme and restores a list box's
 * selected item after a drop.
 */
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for EditorTabRelationsSubTemplate.xaml
    /// </summary>
    public partial class EditorTabRelationsSubTemplate : UserControl
    {
        public EditorTabRelationsSubTemplate()
        {
            InitializeComponent();

            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();
        }

        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            ListBox sortedListBoxUI = (ListBox)sender;

            Object selectedItem = sortedListBoxUI.SelectedItem;

            // The item captured above is put back through the dispatcher queue, so the assignment
            // runs after the current drop handling is done and whatever that handling did to the
            // selection is overridden.
            sortedListBoxUI.Dispatcher.BeginInvoke(new Action(() =>
            {
                sortedListBoxUI.SelectedItem = selectedItem;
            }), null);
        }
    }
}
