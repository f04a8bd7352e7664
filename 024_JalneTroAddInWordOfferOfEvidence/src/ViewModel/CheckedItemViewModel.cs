/*
 * Wraps a value of any type with a checked flag for binding, and each setter raises a change
 * notification.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Word.OfferOfEvidence.ViewModel
{
    public class CheckedItemViewModel<T> : NotificationObject
    {
       
        private T item;

        public T Item
        {
            get { return item; }
            set 
            {
                item = value;
                RaisePropertyChanged(() => Item);
            }
        }



        private bool isChecked;

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Gives the text Null when no item is set, otherwise the item's own text.
        /// </summary>
        public override string ToString()
        {
            if (item == null)
            {
                return "Null";
            }
            return item.ToString();
        }

    }
}
