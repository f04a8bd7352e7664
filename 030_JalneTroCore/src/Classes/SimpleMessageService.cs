/*
 * Implements the same IMessageService contract directly with the WPF MessageBox, showing text as
 * the message and caption as the title.
 */
#region Usings

using JalneTro.Core.Interfaces;
using System;
using System.Windows;

#endregion

namespace JalneTro.Core.Classes
{
    public class SimpleMessageService : IMessageService
    {
        #region Member

        /// <summary>
        /// Maps Yes to true and No to false. Cancel, or any other result, maps to null, which lets
        /// callers of Warning tell a cancel apart from a No.
        /// </summary>
        private bool? MessageBoxResult2Bool(MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Yes:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }

        #endregion

        #region IMessageService Members

        /// <summary>
        /// Answer a lightweight question.
        /// </summary>
        public bool Question(String caption, String text)
        {
            // Any result other than Yes returns false.
            return MessageBox.Show(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Show an error message.
        /// </summary>
        public void Error(String caption, String text)
        {
            // Only OK is offered, so the dialog result is not used.
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Show an information message.
        /// </summary>
        public void Information(String caption, String text)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Show a warning message.
        /// </summary>
        public bool? Warning(String caption, String text)
        {
            // The three-button dialog is the only one here that can produce the null result.
            return MessageBoxResult2Bool(MessageBox.Show(text, caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning));
        }

        #endregion
    }
}
