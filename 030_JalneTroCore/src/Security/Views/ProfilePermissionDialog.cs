using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalneTro.Core.Security.Views
{
    /// <summary>
    /// The sharing dialog of a profile. Its DataContext lists the accounts in ProfileItems, each
    /// with its rights on the shared profile; an item that is not Changable stays read-only. The
    /// profile's name is ObjectName; AddAccountCommand and RemoveAccountCommand add and remove
    /// accounts. OK closes it with true.
    /// </summary>
    public class ProfilePermissionDialog : Window
    {
        public ProfilePermissionDialog()
        {
            Title = Core.Resources.ProfilePermissionDialogTitle;
            Width = 640;
            Height = 420;
            ShowInTaskbar = false;

            var dock = new DockPanel { Margin = new Thickness(12) };

            var name = new TextBlock { FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 6) };
            name.SetBinding(TextBlock.TextProperty, new Binding("ObjectName"));
            DockPanel.SetDock(name, Dock.Top);
            dock.Children.Add(name);

            var buttons = PermissionDlgView.CreateOkCancel(this);
            buttons.Margin = new Thickness(0, 6, 0, 0);
            DockPanel.SetDock(buttons, Dock.Bottom);
            dock.Children.Add(buttons);

            var accountButtons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 0) };
            var add = new Button { Content = Core.Resources.PermissionDialogAddAccount, Margin = new Thickness(0, 0, 6, 0), Padding = new Thickness(8, 2, 8, 2) };
            add.SetBinding(Button.CommandProperty, new Binding("AddAccountCommand"));
            var remove = new Button { Content = Core.Resources.PermissionDialogRemoveAccount, Padding = new Thickness(8, 2, 8, 2) };
            remove.SetBinding(Button.CommandProperty, new Binding("RemoveAccountCommand"));
            accountButtons.Children.Add(add);
            accountButtons.Children.Add(remove);
            DockPanel.SetDock(accountButtons, Dock.Bottom);
            dock.Children.Add(accountButtons);

            var items = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false, HeadersVisibility = DataGridHeadersVisibility.Column };
            items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("ProfileItems"));
            items.SetBinding(DataGrid.SelectedItemProperty, new Binding("SelectedProfileItem") { Mode = BindingMode.TwoWay });
            items.Columns.Add(new DataGridTextColumn { Binding = new Binding("Text"), IsReadOnly = true, Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            items.Columns.Add(CreateRightColumn(Core.Resources.ProfilePermissionDialogOnBehalfOf, "UseSharedProfileOnBehalfOf"));
            items.Columns.Add(CreateRightColumn(Core.Resources.ProfilePermissionDialogAsAuthor, "UseSharedProfileAsAuthor"));
            items.Columns.Add(CreateRightColumn(Core.Resources.ProfilePermissionDialogAsCoSigner, "UseSharedProfileAsCoSigner"));
            items.Columns.Add(CreateRightColumn(Core.Resources.ProfilePermissionDialogAsCoSignerCertified, "UseSharedProfileAsCoSignerCertified"));
            dock.Children.Add(items);

            Content = dock;
        }

        private static DataGridTemplateColumn CreateRightColumn(string header, string path)
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(path) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            checkBox.SetBinding(IsEnabledProperty, new Binding("Changable"));
            return new DataGridTemplateColumn { Header = header, CellTemplate = new DataTemplate { VisualTree = checkBox } };
        }
    }
}
