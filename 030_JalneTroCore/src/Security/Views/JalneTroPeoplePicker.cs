using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Security.ViewModels;

namespace JalneTro.Core.Security.Views
{
    /// <summary>
    /// The JalneTro people picker of a JalneTroPeoplePickerViewModel (its DataContext): a search
    /// box and the found users and groups, several of which can be selected. OK closes it with
    /// true.
    /// </summary>
    public class JalneTroPeoplePicker : Window
    {
        public JalneTroPeoplePicker()
        {
            Title = Core.Resources.JalneTroPeoplePickerTitle;
            Width = 420;
            Height = 460;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var dock = new DockPanel { Margin = new Thickness(12) };

            var searchPanel = new DockPanel { Margin = new Thickness(0, 0, 0, 6) };
            var search = new Button { Content = Core.Resources.JalneTroPeoplePickerSearch, Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            search.SetBinding(Button.CommandProperty, new Binding("SearchCommand"));
            DockPanel.SetDock(search, Dock.Right);
            var searchText = new TextBox();
            searchText.SetBinding(TextBox.TextProperty, new Binding("SearchText") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            searchPanel.Children.Add(search);
            searchPanel.Children.Add(searchText);
            DockPanel.SetDock(searchPanel, Dock.Top);
            dock.Children.Add(searchPanel);

            var buttons = PermissionDlgView.CreateOkCancel(this);
            buttons.Margin = new Thickness(0, 6, 0, 0);
            DockPanel.SetDock(buttons, Dock.Bottom);
            dock.Children.Add(buttons);

            var results = new ListBox { DisplayMemberPath = "Name", SelectionMode = SelectionMode.Extended };
            results.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Results"));
            results.SelectionChanged += (sender, args) =>
            {
                if (DataContext is JalneTroPeoplePickerViewModel viewModel)
                {
                    viewModel.SelectedResults.Clear();
                    foreach (var account in results.SelectedItems.OfType<SecurityAccount>())
                    {
                        viewModel.SelectedResults.Add(account);
                    }
                }
            };
            dock.Children.Add(results);

            Content = dock;
        }
    }
}
