namespace JalneTro.Controls.Helper
{
    /// <summary>
    /// An item with a check box state, e.g. a tag or language offered for selection. Changes of
    /// IsChecked raise PropertyChanged.
    /// </summary>
    public class CheckedItem<T> : BaseModel
    {
        private bool isChecked;

        public CheckedItem()
        {
        }

        public CheckedItem(T item, bool isChecked)
        {
            Item = item;
            this.isChecked = isChecked;
        }

        public T Item { get; set; }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
    }
}
