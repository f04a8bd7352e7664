using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.FileIndex.ViewModel
{
    /// <summary>
    /// A single bindable value, e.g. one folder flag of a file row.
    /// </summary>
    public class ValueViewModel<T> : NotificationObject
    {
        private T value;

        public ValueViewModel(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                RaisePropertyChanged(() => Value);
            }
        }
    }
}
