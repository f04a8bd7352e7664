using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace JalneTro.Shared
{
    /// <summary>
    /// An observable collection that also passes on the PropertyChanged events of its items as
    /// <see cref="ItemPropertyChanged"/>, with the item as sender.
    /// </summary>
    public class ItemObservableCollection<T> : ObservableCollection<T>, IItemObservableCollection
    {
        public ItemObservableCollection()
        {
        }

        public ItemObservableCollection(IEnumerable<T> items)
            : base(items)
        {
            foreach (var item in this)
            {
                Attach(item);
            }
        }

        public event EventHandler<PropertyChangedEventArgs> ItemPropertyChanged;

        /// <summary>
        /// While set, the collection raises no CollectionChanged; clearing it raises one Reset.
        /// </summary>
        public bool SuspendEvents
        {
            get => _suspendEvents;
            set
            {
                _suspendEvents = value;
                if (!value)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        private bool _suspendEvents;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_suspendEvents)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Attach(item);
        }

        protected override void SetItem(int index, T item)
        {
            Detach(this[index]);
            base.SetItem(index, item);
            Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                Detach(item);
            }

            base.ClearItems();
        }

        private void Attach(T item)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged += Item_PropertyChanged;
            }
        }

        private void Detach(T item)
        {
            if (item is INotifyPropertyChanged notifying)
            {
                notifying.PropertyChanged -= Item_PropertyChanged;
            }
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
