/*
 * Code-behind for a publishing dialog that closes with a true result on button click and uses a
 * combo box as a one-shot launcher. Choosing a based-on template publishes an open-editor event
 * through the event aggregator taken from the service locator, then resets the combo box to its
 * first entry.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.Settings;
using JalneTro.Shared.Events;
using JalneTro.UI.Components.TemplateEditor.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for PublishingWindow.xaml
    /// </summary>
    public partial class PublishingWindow : Window
    {
        private readonly IEventAggregator eventAggregator;
        public PublishingWindow()
        {
            this.InitializeComponent();
            this.Resources["AccentColor"] = SkinColorDefintions.GetColorForActiveSkin();

            this.eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void OpenTemplateEditorForDetails(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            PublishingWindowViewModel.BasedOnTemplate template = ((PublishingWindowViewModel.BasedOnTemplate)comboBox.SelectedItem);

            // An entry whose InternalId is Guid.Empty publishes nothing.
            if (template.InternalId != Guid.Empty)
            {
                // The event carries the template id together with this window's current Left and
                // Top values.
                this.eventAggregator.GetEvent<OpenEditorEvent>().Publish(new OpenEditorEventArgs(template.InternalId, Left, Top));
            }

            // If the first item was not already selected, this assignment raises SelectionChanged
            // again and this handler runs once more for item 0.
            comboBox.SelectedItem = comboBox.Items[0];

            e.Handled = true;
        }
    }
}
