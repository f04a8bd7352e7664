/*
 * View model for a dialog holding a subject, note text and file name, whose OK and Cancel commands
 * store true or false in DialogResult and then raise ClosingRequest so the window can close
 * itself.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using JalneTro.Shared.Wpf;

namespace JalneTro.DynamicsCRM.ViewModel
{
    public class DialogViewModel
    {
        #region Data-bindable properties
        public string Subject { get; set; }
        public string NoteText { get; set; }
        public string FileName { get; set; }      
        public bool DialogResult { get; set; }                  
        #endregion

        #region ClosingRequest
        public event EventHandler ClosingRequest;
        protected void OnClosingRequest()
        {
            // With no subscribers the event field is null, so this check avoids a
            // NullReferenceException.
            if (ClosingRequest != null)
            {
                ClosingRequest(this, EventArgs.Empty);
            }
        }

        
        #endregion

        #region CancelCommand
        public ICommand CancelCommand
        {
            get
            {
                // Each get builds a new RelayCommand, and the result is set before the event fires
                // so handlers read the final value.
                return new RelayCommand(() =>
                {
                    DialogResult = false;
                    OnClosingRequest();

                });
            }
        }
        #endregion

        #region OK-Command
        public ICommand OkCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    DialogResult = true;
                    OnClosingRequest();

                });
            }
        }
        #endregion
    }
}
