// Stand-in for Fluent.Ribbon, which no registry serves: Button, ToggleButton, DropDownButton, SplitButton, GalleryItem, MenuItem, ContextMenu.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fluent
{
    public class Button : System.Windows.Controls.Button
    {
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
    }

    /// <summary>A titled button whose items drop down below it; the stand-in shows them below its header.</summary>
    public class DropDownButton : HeaderedItemsControl
    {
        public DropDownButton()
        {
            Template = RibbonGroupBox.CreateHeaderedItemsTemplate();
        }
    }

    /// <summary>A drop-down button whose own part runs its command; its items drop down below it.</summary>
    public class SplitButton : DropDownButton
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(SplitButton));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!e.Handled && Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
                e.Handled = true;
            }
        }
    }

    /// <summary>An item of a gallery: a click runs its command and selects it.</summary>
    public class GalleryItem : ListBoxItem
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(GalleryItem));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(GalleryItem));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }

            IsSelected = true;
            e.Handled = true;
        }
    }

    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }

    public class ContextMenu : System.Windows.Controls.ContextMenu
    {
    }
}
