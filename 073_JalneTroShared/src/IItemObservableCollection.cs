/*
 * Exposes an ItemPropertyChanged event that carries PropertyChangedEventArgs.
 */
using System;
using System.ComponentModel;

namespace JalneTro.Shared
{
    public interface IItemObservableCollection
    {
        event EventHandler<PropertyChangedEventArgs> ItemPropertyChanged;
    }
}
