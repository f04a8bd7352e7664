using System.Windows;
using System.Windows.Controls;

namespace JalneTro.Core.WaitDialog
{
    /// <summary>
    /// The dialog WaitDialogController shows: a message, an optional progress bar and an optional
    /// button that closes it.
    /// </summary>
    internal class WaitDialogWindow : Window
    {
        private readonly TextBlock _message;
        private readonly ProgressBar _progress;

        public WaitDialogWindow(string title, string message, string buttonText, bool showProgress)
        {
            Title = title ?? string.Empty;
            Width = 380;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Topmost = true;

            var panel = new StackPanel { Margin = new Thickness(16) };
            _message = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) };
            _progress = new ProgressBar { Height = 16, IsIndeterminate = true };
            panel.Children.Add(_message);
            panel.Children.Add(_progress);
            if (!string.IsNullOrEmpty(buttonText))
            {
                var button = new Button { Content = buttonText, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0), MinWidth = 80 };
                button.Click += (sender, args) => Close();
                panel.Children.Add(button);
            }
            Content = panel;
            SetMessage(message, showProgress);
        }

        public void SetMessage(string message, bool showProgress)
        {
            _message.Text = message ?? string.Empty;
            _progress.Visibility = showProgress ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
