/*
 * User control that applies the active theme to its resources and keeps a list box's selection
 * across drops.
 */
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for EditorTabDocFuncs.xaml
    /// </summary>
    public partial class EditorTabDocFuncs : UserControl
    {
        public EditorTabDocFuncs()
        {
            InitializeComponent();

            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();
        }

        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            ListBox sortedListBoxUI = (ListBox)sender;

            Object selectedItem = sortedListBoxUI.SelectedItem;

            // The selection is read before anything else runs and is reapplied through the
            // dispatcher queue, so it is set after the handlers for this drop have finished and
            // overrides whatever they did to the selection.
            sortedListBoxUI.Dispatcher.BeginInvoke(new Action(() =>
            {
                sortedListBoxUI.SelectedItem = selectedItem;
            }), null);
        }
    }
}
