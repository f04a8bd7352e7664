/*
 * Ribbon group box for the document view that focuses its search box whenever a
 * FocusSearchCommandEvent is published, and keeps profile gallery items from staying selected.
 */
using Fluent;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Shell.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.Ribbon.Views
{
    /// <summary>
    /// Interaction logic for DocumentViewGroupBox.xaml
    /// </summary>
    public partial class DocumentViewGroupBox : Fluent.RibbonGroupBox
    {
        public DocumentViewGroupBox()
        {
            InitializeComponent();

            // The event aggregator comes from the service locator, so it must be registered before
            // this view is created.
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            eventAggregator.GetEvent<FocusSearchCommandEvent>().Subscribe(SearchCommandEvent_Recevied);
        }

        private void SearchCommandEvent_Recevied(object obj)
        {
            SearchTextBox.Focus();
            // Selecting all text lets the next keystrokes replace the existing query.
            SearchTextBox.SelectAll();
        }

        /// <summary>
        /// Clearing IsSelected right away leaves no item highlighted, so clicking the same profile
        /// again selects it anew.
        /// </summary>
        private void ProfileGalleryItem_Selected(object sender, RoutedEventArgs e)
        {
            ((Fluent.GalleryItem)sender).IsSelected = false;
        }
    }
}
