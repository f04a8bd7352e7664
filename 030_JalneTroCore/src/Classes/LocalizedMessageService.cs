/*
 * Implements IMessageService through MessageBoxManager with Windows Forms buttons and icons, and
 * exports it to MEF under that interface. Each method passes text as the message and caption as
 * the title.
 */
using JalneTro.Controls.Helper;
using System;
using System.Windows;
using JalneTro.Core.Interfaces;
using System.ComponentModel.Composition;

namespace JalneTro.Core.Classes
{
    [Export(typeof(IMessageService))]
    public class LocalizedMessageService : IMessageService
    {
        /// <summary>
        /// Answer a lightweight question.
        /// </summary>
        public bool Question(String caption, String text)
        {
            // Only a Yes result returns true; every other result returns false.
            return MessageBoxManager.ShowMessageBox(text, caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes;
        }

        /// <summary>
        /// Show an error message.
        /// </summary>
        public void Error(String caption, String text)
        {
            // Only an OK button is offered, so the result is not needed and is dropped.
            MessageBoxManager.ShowMessageBox(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Show an information message.
        /// </summary>
        public void Information(String caption, String text)
        {
            MessageBoxManager.ShowMessageBox(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

        /// <summary>
        /// Show a warning message.
        /// </summary>
        public bool? Warning(String caption, String text)
        {
            // The three-button dialog lets the caller tell Yes (true), No (false) and any other
            // result such as Cancel (null) apart.
            return MessageBoxResult2Bool(MessageBoxManager.ShowMessageBox(text, caption, System.Windows.Forms.MessageBoxButtons.YesNoCancel, System.Windows.Forms.MessageBoxIcon.Warning));
        }

        /// <summary>
        /// Works on the Windows Forms DialogResult returned by MessageBoxManager;
        /// SimpleMessageService keeps its own copy for the WPF MessageBoxResult.
        /// </summary>
        private static bool? MessageBoxResult2Bool(System.Windows.Forms.DialogResult result)
        {
            switch (result)
            {
                case System.Windows.Forms.DialogResult.Yes:
                    return true;
                case System.Windows.Forms.DialogResult.No:
                    return false;
                default:
                    return null;
            }
        }
    }
}
