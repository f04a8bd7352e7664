using System.Windows;
using System.Windows.Controls;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.AddIn.Shared.InputFields.ViewModel;

namespace JalneTro.AddIn.Shared.InputFields
{
    /// <summary>
    /// Task pane listing the input fields of the document, with buttons to go to the next or previous
    /// field and to read the fields again, and above them the stale-document note with the button that
    /// asks for a new document. The view model is the DataContext.
    /// </summary>
    public class InputFieldsPane : UserControl
    {
        public InputFieldsPane()
        {
            ViewViewModel = new InputFieldsViewModel();

            var stale = new StackPanel { Margin = new Thickness(5) };
            stale.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(InputFieldsViewModel.DocumentIsStale)) { Converter = new BooleanToVisibilityConverter() });
            stale.Children.Add(new TextBlock { Text = Resource.InputFieldsDocumentStaleText, TextWrapping = TextWrapping.Wrap });
            var staleNote = new TextBlock { TextWrapping = TextWrapping.Wrap };
            staleNote.SetBinding(TextBlock.TextProperty, nameof(InputFieldsViewModel.DocumentStaleInformation));
            stale.Children.Add(staleNote);
            stale.Children.Add(new TextBlock { Text = Resource.InputFieldsDocumentStaleHintText, TextWrapping = TextWrapping.Wrap });
            stale.Children.Add(CommandButton(Resource.InputFieldsDocumentStaleNewDocument, nameof(InputFieldsViewModel.NewDocumentCommand)));
            DockPanel.SetDock(stale, Dock.Top);

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(5) };
            buttons.Children.Add(CommandButton(Resource.InputFieldsButtonPrev, nameof(InputFieldsViewModel.PrevCommand)));
            buttons.Children.Add(CommandButton(Resource.InputFieldsButtonNext, nameof(InputFieldsViewModel.NextCommand)));
            buttons.Children.Add(CommandButton(Resource.InputFieldsButtonRefresh, nameof(InputFieldsViewModel.RefreshCommand)));
            DockPanel.SetDock(buttons, Dock.Top);

            var fields = new ListBox { DisplayMemberPath = "Title" };
            fields.SetBinding(ItemsControl.ItemsSourceProperty, nameof(InputFieldsViewModel.Nodes));

            var panel = new DockPanel();
            panel.Children.Add(stale);
            panel.Children.Add(buttons);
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

        private static Button CommandButton(string text, string command)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 5, 5, 0) };
            button.SetBinding(System.Windows.Controls.Primitives.ButtonBase.CommandProperty, command);
            return button;
        }
    }
}
