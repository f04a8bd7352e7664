/*
 * Code-behind for a configuration dialog that forwards user actions to the ConfigurationViewModel
 * held in DataContext. MEF exports the window with a non-shared creation policy, so each import
 * gets a new instance. The handlers cover paper groups, the paper grid, printer checkboxes and
 * drag-and-drop reordering of printer accordion items. The checkbox and accordion handlers walk up
 * the visual tree from the element that raised the event to find the ListViewItem or AccordionItem
 * that carries the bound data.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalneTro.GlobalPrintConfigurationProvider.ViewModel;

namespace JalneTro.GlobalPrintConfigurationProvider.View
{
    /// <summary>
    /// Interaction logic for ConfigurationWindow.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ConfigurationWindow : Window
    {
        #region Properties

        /// <summary>
        /// Null when DataContext is not a ConfigurationViewModel, and the handlers below use it
        /// without a null check.
        /// </summary>
        private ConfigurationViewModel ViewModel => DataContext as ConfigurationViewModel;

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationWindow()
        {
            InitializeComponent();
        }

        #endregion Constructor

        #region EventHandlers

        private void ButtonOk_OnClick(object sender, RoutedEventArgs e)
        {
            // Reports acceptance to the code that opened the window with ShowDialog.
            DialogResult = true;
            Close();
        }

        private void ComboBox_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            // Only text that matched no existing item gets through, so leaving the box after
            // typing a new name adds it as a paper group and then selects it.
            if (comboBox.SelectedItem != null)
                return;

            var paperGroup = comboBox.Text;
            ViewModel.AddPaperGroup(paperGroup);
            comboBox.SelectedItem = paperGroup;
        }

        private void ButtonAddPaper_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.NewPaper();
        }

        private void ButtonRemovePaper_OnClick(object sender, RoutedEventArgs e)
        {
            // Does nothing when no row is selected or the selected row is not a Paper.
            var paper = DataGrid.SelectedItem as Paper;

            if (paper == null)
                return;

            ViewModel.RemovePaper(paper);
        }

        private void PrinterCheckbox_OnChecked(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;

            if (checkbox == null)
                return;

            // The parent will be the ListViewItem
            var parent = GetParentListViewItem(checkbox);
            // The checkbox sits in an item template, so the bound PrinterItem comes from the
            // enclosing ListViewItem.
            if (parent == null ||
                parent.Content == null ||
                !(parent.Content is PrinterItem))
                return;

            // A false result from SelectPrinter means the warning was declined. Setting IsChecked
            // to false then raises Unchecked, so the handler below also calls SelectPrinter for
            // the same item.
            if (!ViewModel.SelectPrinter((PrinterItem)parent.Content))
            {
                // User does not confirm the warning -> Uncheck
                checkbox.IsChecked = false;
            }
        }

        private void PrinterCheckbox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            var parent = GetParentListViewItem(sender as DependencyObject);

            if (parent == null ||
                parent.Content == null ||
                !(parent.Content is PrinterItem))
                return;

            // Unlike the checked case, the result is ignored and the box is never reset.
            ViewModel.SelectPrinter((PrinterItem)parent.Content);
        }

        private static ListViewItem GetParentListViewItem(DependencyObject sender)
        {
            if (sender == null)
                return null;

            DependencyObject parent = sender;

            // The loop starts at the parent, so the sender itself is never returned. It returns
            // null once it passes the root without finding a ListViewItem.
            do
            {
                parent = VisualTreeHelper.GetParent(parent);
            } while (parent != null && !(parent is ListViewItem));

            return parent as ListViewItem;
        }

        private void Accordion_OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The sender is a Grid inside an accordion item. The AccordionItem itself becomes the
            // drag data, which is why the drop and leave handlers look it up by
            // typeof(AccordionItem).
            var sourceItem = GetParentAccordionItem(sender as Grid);

            if (sourceItem == null)
                return;

            // Starts Drag and Drop with source accordion item
            DragDrop.DoDragDrop(sourceItem, sourceItem, DragDropEffects.Move);
        }

        private void Accordion_OnDrop(object sender, DragEventArgs e)
        {
            var destinationItem = GetParentAccordionItem(sender as Grid);

            if (destinationItem == null)
                return;

            var destinationPrinter = destinationItem.DataContext as Printer;

            if (destinationPrinter == null)
                return;

            // Drags that carry anything other than an AccordionItem are ignored.
            if (!e.Data.GetDataPresent(typeof(AccordionItem)))
                return;

            var sourceItem = e.Data.GetData(typeof(AccordionItem)) as AccordionItem;

            if (sourceItem == null)
                return;

            var sourcePrinter = sourceItem.DataContext as Printer;

            if (sourcePrinter == null)
                return;

            //Dragging the item onto some AccordionItem
            destinationItem.BorderThickness = new Thickness(1);
            sourceItem.BorderThickness = new Thickness(1);

            // Do some ViewModel action
            ViewModel.ChangePrinterPriority(sourcePrinter, destinationPrinter);
        }

        private void Accordion_OnDragEnter(object sender, DragEventArgs e)
        {
            var destinationItem = GetParentAccordionItem(sender as Grid);

            if (destinationItem == null)
                return;

            // Highlight borders for possible DnD operation
            destinationItem.BorderThickness = new Thickness(2);
        }

        private void Accordion_OnDragLeave(object sender, DragEventArgs e)
        {
            var destinationItem = GetParentAccordionItem(sender as Grid);

            if (destinationItem == null)
                return;

            if (!e.Data.GetDataPresent(typeof(AccordionItem)))
                return;

            var sourceItem = e.Data.GetData(typeof(AccordionItem)) as AccordionItem;

            // Still hovering over source item -> Do nothing
            if (Equals(destinationItem, sourceItem))
                return;

            // Reset DnD highlighting by setting border back to normal
            destinationItem.BorderThickness = new Thickness(1);
        }

        /// <summary>
        /// Works like GetParentListViewItem: it starts at the parent and returns null if no
        /// AccordionItem is found.
        /// </summary>
        private static AccordionItem GetParentAccordionItem(DependencyObject current)
        {
            if (current == null)
                return null;

            do
            {
                current = VisualTreeHelper.GetParent(current);
            } while (current != null && !(current is AccordionItem));

            return current as AccordionItem;
        }

        private void TabControl_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is TabControl tabControl))
                return;

            // Collapse the printer accordion when leaving the first tab
            if (tabControl.SelectedIndex > 0)
                Accordion.UnselectAll();
        }

        #endregion EventHandlers
    }
}
