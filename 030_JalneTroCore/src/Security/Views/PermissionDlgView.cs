using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalneTro.Core.Security.Views
{
    /// <summary>
    /// The permission dialog of a PermissionDlgViewModel (its DataContext): the accounts on the
    /// left, the rights of the selected account on the right. OK closes it with true.
    /// </summary>
    public class PermissionDlgView : Window
    {
        public PermissionDlgView()
        {
            Width = 560;
            Height = 420;
            MinWidth = 420;
            MinHeight = 300;
            ShowInTaskbar = false;
            SetBinding(TitleProperty, new Binding("DialogTitle"));

            var grid = new Grid { Margin = new Thickness(12) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var accounts = new ListBox { DisplayMemberPath = "Name", Margin = new Thickness(0, 0, 6, 6) };
            accounts.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("Accounts"));
            accounts.SetBinding(ListBox.SelectedItemProperty, new Binding("SelectedAccount") { Mode = BindingMode.TwoWay });
            grid.Children.Add(accounts);

            var rights = new ItemsControl { Margin = new Thickness(6, 0, 0, 6), ItemTemplate = CreateRightTemplate() };
            rights.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("SelectedAccount.Permissions"));
            Grid.SetColumn(rights, 1);
            grid.Children.Add(rights);

            var accountButtons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 6) };
            var add = new Button { Content = Core.Resources.PermissionDialogAddAccount, Margin = new Thickness(0, 0, 6, 0), Padding = new Thickness(8, 2, 8, 2), CommandParameter = this };
            add.SetBinding(Button.CommandProperty, new Binding("AddAccountCommand"));
            var remove = new Button { Content = Core.Resources.PermissionDialogRemoveAccount, Padding = new Thickness(8, 2, 8, 2) };
            remove.SetBinding(Button.CommandProperty, new Binding("RemoveAccountCommand"));
            accountButtons.Children.Add(add);
            accountButtons.Children.Add(remove);
            Grid.SetRow(accountButtons, 1);
            Grid.SetColumnSpan(accountButtons, 2);
            grid.Children.Add(accountButtons);

            var organizationUnitPanel = new DockPanel { Margin = new Thickness(0, 0, 0, 6) };
            organizationUnitPanel.SetBinding(VisibilityProperty, new Binding("OrganizationUnitsVisible"));
            var organizationUnits = new ComboBox { DisplayMemberPath = "Title" };
            organizationUnits.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("OrganizationUnits"));
            var addOrganizationUnit = new Button { Content = Core.Resources.PermissionDialogAddOrganizationUnit, Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(8, 2, 8, 2) };
            addOrganizationUnit.SetBinding(Button.CommandProperty, new Binding("AddOrganizationUnitCommand"));
            addOrganizationUnit.SetBinding(Button.CommandParameterProperty, new Binding("SelectedItem") { Source = organizationUnits });
            DockPanel.SetDock(addOrganizationUnit, Dock.Right);
            organizationUnitPanel.Children.Add(addOrganizationUnit);
            organizationUnitPanel.Children.Add(organizationUnits);
            Grid.SetRow(organizationUnitPanel, 2);
            Grid.SetColumnSpan(organizationUnitPanel, 2);
            grid.Children.Add(organizationUnitPanel);

            var buttons = CreateOkCancel(this);
            Grid.SetRow(buttons, 3);
            Grid.SetColumnSpan(buttons, 2);
            grid.Children.Add(buttons);

            Content = grid;
        }

        /// <summary>
        /// OK (closes with true) and Cancel, right-aligned.
        /// </summary>
        internal static StackPanel CreateOkCancel(Window window)
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var ok = new Button { Content = Core.Resources.ButtonOK, IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 6, 0) };
            ok.Click += (sender, args) => window.DialogResult = true;
            panel.Children.Add(ok);
            panel.Children.Add(new Button { Content = Core.Resources.ButtonCancel, IsCancel = true, MinWidth = 80 });
            return panel;
        }

        private static DataTemplate CreateRightTemplate()
        {
            var checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(MarginProperty, new Thickness(0, 2, 0, 2));
            checkBox.SetBinding(ContentControl.ContentProperty, new Binding("Title"));
            checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.TwoWay });
            checkBox.SetBinding(IsEnabledProperty, new Binding("IsLocked") { Converter = new NotConverter() });
            return new DataTemplate { VisualTree = checkBox };
        }

        private class NotConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)value;
        }
    }
}
