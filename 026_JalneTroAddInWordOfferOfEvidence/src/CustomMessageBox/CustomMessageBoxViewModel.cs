/*
 * State for a custom message box view: a title, the buttons, the content items and the chosen
 * button. Title and SelectedButton notify on change. Buttons and Items are fixed collections that
 * callers fill in place, and their ObservableCollection type reports additions to the view.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;

namespace JalneTro.AddIn.Word.OfferOfEvidence.CustomMessageBox
{
    [ExcludeFromCodeCoverage]
    public class CustomMessageBoxViewModel : NotificationObject
    {
        public CustomMessageBoxViewModel()
        {

        }

        /// <summary>
        /// Gives a box with one text item and no buttons. Callers add buttons to Buttons
        /// themselves.
        /// </summary>
        public CustomMessageBoxViewModel(string title, string content)
        {
            this.Title = title;
            this.items.Add(new TextItem() { Text = content });
        }

        private string title;
        private ObservableCollection<CustomMessageBoxButton> buttons = new ObservableCollection<CustomMessageBoxButton>();

        private object selectedButton;
        private ObservableCollection<CustomMessageBoxItem> items = new ObservableCollection<CustomMessageBoxItem>();

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Typed as object and set only through this setter, which notifies the view. Nothing here
        /// ties it to the Buttons list.
        /// </summary>
        public object SelectedButton
        {
            get { return selectedButton; }
            set
            {
                selectedButton = value;
                RaisePropertyChanged(() => SelectedButton);
            }
        }

        /// <summary>
        /// Get-only, so the collection instance never changes and bindings to it stay valid.
        /// </summary>
        public ObservableCollection<CustomMessageBoxButton> Buttons
        {
            get { return buttons; }
        }

        public ObservableCollection<CustomMessageBoxItem> Items
        {
            get { return items; }
        }
    }
}
