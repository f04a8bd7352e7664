using System;
using System.Windows;
using System.Windows.Controls;
using JalneTro.AddIn.Word.Protection.ViewModel;
using JalneTro.Core.Helper;
using SharedResource = JalneTro.AddIn.Shared.Resource;

namespace JalneTro.AddIn.Word.Protection.View
{
    /// <summary>
    /// Asks for the password of a protected document; OK hands it to the view model.
    /// </summary>
    public class ApplyDocumentProtectionView : Window
    {
        private readonly PasswordBox passwordBox = new PasswordBox { Margin = new Thickness(0, 5, 0, 10) };

        public ApplyDocumentProtectionView()
        {
            Title = SharedResource.DocumentProtectionTitle;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;

            var ok = new Button { Content = SharedResource.ButtonOK, IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 5, 0) };
            ok.Click += (sender, args) =>
            {
                ViewViewModel.SetPassword(passwordBox.Password);
                DialogResult = true;
            };
            var cancel = new Button { Content = SharedResource.ButtonCancel, IsCancel = true, MinWidth = 75 };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            var panel = new StackPanel { Margin = new Thickness(10), MinWidth = 260 };
            panel.Children.Add(new TextBlock { Text = SharedResource.DocumentProtectionHint, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new Label { Content = SharedResource.DocumentProtectionTypePw, Padding = new Thickness(0, 5, 0, 0) });
            panel.Children.Add(passwordBox);
            panel.Children.Add(buttons);
            Content = panel;
        }

        public ApplyDocumentProtectionViewModel ViewViewModel
        {
            get { return DataContext as ApplyDocumentProtectionViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Shows the dialog modal to the Office window with the given handle.
        /// </summary>
        public bool? ShowDialog(IntPtr owner)
        {
            return DialogHelper.ShowDialog(this, owner);
        }
    }
}
