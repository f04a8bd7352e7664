/*
 * Shows the template list and forwards user actions to the imported TemplateListViewModel. Enter,
 * a double-click on a list item, or a double-click on a template image each create a new document
 * when the view model allows it. The view model's SwitchDetailView event swaps the item template
 * between the short and detail layouts. List selection is mirrored into the view model's
 * SelectedTemplates so that its ribbon commands can re-evaluate.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JalneTro.Core.Settings;
using JalneTro.Document.ViewModels;

namespace JalneTro.Document.Views
{
    /// <summary>
    /// Interaction logic for TemplateListView.xaml
    /// </summary>
    [Export]
    public partial class TemplateListView
    {
        public TemplateListView()
        {
            InitializeComponent();

            Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();

            // Starts in the short layout; SwitchDetail replaces it when the view model toggles
            // detail view.
            templateList.ItemTemplate = (DataTemplate) Resources["shortView"];
        }


        [Import]
        public TemplateListViewModel ViewModel
        {
            get => DataContext as TemplateListViewModel;
            set
            {
                DataContext = value;

                // Subscribes on each assignment. The handler reads ViewModel, so DataContext is
                // set first.
                value.SwitchDetailView += SwitchDetail;
            }
        }

        private void SwitchDetail(object sender, EventArgs args)
        {
            // Invalidating on both sides of the template swap makes the list re-measure and redraw
            // with the new item size.
            templateList.InvalidateVisual();
            templateList.InvalidateMeasure();

            templateList.ItemTemplate = ViewModel.IsInDetailView
                ? (DataTemplate) Resources["detailView"]
                : (DataTemplate) Resources["shortView"];

            templateList.InvalidateVisual();
            templateList.InvalidateMeasure();
        }

        private void templateList_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter
            if (e.Key != Key.Return && e.Key != Key.Return) return;
            if (!ViewModel.CanNewDocument()) return;

            e.Handled = true;
            ViewModel.NewDocument();
        }

        private void templateList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click that lands inside an item container counts. Blank space under
            // the point gives null and is ignored.
            if (GetElementFromPoint(templateList, e.GetPosition(templateList)) == null) return;
            if (!ViewModel.CanNewDocument()) return;

            ViewModel.NewDocument();
        }


        private object GetElementFromPoint(ListBox box, Point point)
        {
            // Walks from the hit element up the visual tree until it reaches the ListBox itself.
            // ItemFromContainer returns DependencyProperty.UnsetValue for anything that is not an
            // item container, so the first real container supplies its data item. Returns null
            // when nothing hittable is under the point.
            if (!(box.InputHitTest(point) is UIElement element)) return null;

            while (element != null && !Equals(element, box))
            {
                var item = box.ItemContainerGenerator.ItemFromContainer(element);
                if (!item.Equals(DependencyProperty.UnsetValue)) return item;
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }

            return null;
        }


        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button double-click on the image opens a new document.
            if (e.ChangedButton != MouseButton.Left || e.ClickCount != 2) return;
            if (!ViewModel.CanNewDocument()) return;

            ViewModel.NewDocument();
        }

        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter
            if (e.Key != Key.Return && e.Key != Key.Return) return;
            if (!ViewModel.CanNewDocument()) return;

            ViewModel.NewDocument();
        }

        private void templateList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the added and removed deltas are applied to SelectedTemplates. Each item is
            // cast to TemplateViewModel.
            if (e.AddedItems.Count > 0)
                foreach (var item in e.AddedItems)
                    ViewModel.SelectedTemplates.Add((TemplateViewModel) item);

            if (e.RemovedItems.Count > 0)
                foreach (var item in e.RemovedItems)
                    ViewModel.SelectedTemplates.Remove((TemplateViewModel) item);

            // A selection change can alter the commands' CanExecute, so both ribbon group boxes
            // are told to re-query.
            ViewModel.RibbonTemplateGroupBox.RaiseCanExecuteChanged();
            ViewModel.RibbonAdministrationGroupBox.RaiseCanExecuteChanged();


            (sender as ListBox)?.ScrollIntoView((sender as ListBox).SelectedItem);
        }
    }
}
