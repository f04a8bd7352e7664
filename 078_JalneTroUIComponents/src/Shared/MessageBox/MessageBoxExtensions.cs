using System.Threading.Tasks;
using System.Windows;
using FontAwesome.WPF;

namespace JalneTro.UI.Components.Shared.MessageBox
{
    public enum GenericMessageBoxMode
    {
        Default,
        Chooser
    }

    /// <summary>
    /// A button of a message box and the result it gives.
    /// </summary>
    public interface IGenericMessageBoxButton
    {
        string Text { get; }
        int Result { get; }
        bool IsDefault { get; }
        bool IsCancel { get; }
    }

    public class ResultMessageBoxButton : IGenericMessageBoxButton
    {
        public ResultMessageBoxButton(string text, int result, bool isDefault = false, bool isCancel = false)
        {
            Text = text;
            Result = result;
            IsDefault = isDefault;
            IsCancel = isCancel;
        }

        public string Text { get; }
        public int Result { get; }
        public bool IsDefault { get; }
        public bool IsCancel { get; }
    }

    public static class MessageBoxExtensions
    {
        /// <summary>
        /// Shows a message over the window; without buttons it has one OK button. The task gives
        /// the result of the button the user chose.
        /// </summary>
        public static Task<int> ShowMessageAsync(this Window window, string title, string message, FontAwesomeIcon icon, IGenericMessageBoxButton[] buttons = null, GenericMessageBoxMode mode = GenericMessageBoxMode.Default)
        {
            var messageBox = GenericMessageBox.ShowDialog<int>(window, title, message, icon);
            foreach (var button in buttons ?? new IGenericMessageBoxButton[] { new ResultMessageBoxButton(Core.Resources.ButtonOK, 0, true, true) })
            {
                messageBox.WithButton(button.Text, button.Result, button.IsDefault, button.IsCancel);
            }

            if (mode == GenericMessageBoxMode.Chooser)
            {
                messageBox.ArrangeAsChooser();
            }

            return messageBox.ShowAsync().ContinueWith(t => t.Result.Result);
        }
    }
}
