using System.Windows;
using System.Windows.Controls;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.InputFields.ViewModel;

namespace JalneTro.AddIn.Shared.InputFields
{
    /// <summary>
    /// Task pane listing the input fields of the document, with the stale-document note above them.
    /// The view model is the DataContext.
    /// </summary>
    public class InputFieldsPane : UserControl
    {
        public InputFieldsPane()
        {
            ViewViewModel = new InputFieldsViewModel();

            var staleNote = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5) };
            staleNote.SetBinding(TextBlock.TextProperty, nameof(InputFieldsViewModel.DocumentStaleInformation));
            staleNote.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(InputFieldsViewModel.DocumentIsStale)) { Converter = new BooleanToVisibilityConverter() });
            DockPanel.SetDock(staleNote, Dock.Top);

            var fields = new ListBox { DisplayMemberPath = "Title" };
            fields.SetBinding(ItemsControl.ItemsSourceProperty, nameof(InputFieldsViewModel.Nodes));

            var panel = new DockPanel();
            panel.Children.Add(staleNote);
            panel.Children.Add(fields);
            Content = panel;
        }

        public InputFieldsViewModel ViewViewModel
        {
            get { return DataContext as InputFieldsViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Can change during the lifetime of the pane; the fields are read again then.
        /// </summary>
        public Document Document
        {
            get { return ViewViewModel.Document; }
            set { ViewViewModel.Document = value; }
        }
    }
}
