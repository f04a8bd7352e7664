// Stand-in for Xceed.Wpf.Toolkit's Xceed.Wpf.Toolkit.Primitives.Selector: SelectedItems drives SelectedValue (joined
// by Delimiter) and raises ItemSelectionChanged per item; nothing is rendered.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Primitives
{
	public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);

	public class ItemSelectionChangedEventArgs : RoutedEventArgs
	{
		public ItemSelectionChangedEventArgs(RoutedEvent routedEvent, object source, object item, bool isSelected)
			: base(routedEvent, source)
		{
			Item = item;
			IsSelected = isSelected;
		}

		public object Item { get; }

		public bool IsSelected { get; }
	}

	public class Selector : ItemsControl
	{
		public static readonly RoutedEvent ItemSelectionChangedEvent = EventManager.RegisterRoutedEvent(
			nameof(ItemSelectionChanged), RoutingStrategy.Bubble, typeof(ItemSelectionChangedEventHandler), typeof(Selector));

		public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
			nameof(SelectedValue), typeof(string), typeof(Selector),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
				(d, e) => ((Selector)d).OnSelectedValueChanged((string)e.OldValue, (string)e.NewValue)));

		public Selector()
		{
			SelectedItems = new ObservableCollection<object>();
			((INotifyCollectionChanged)SelectedItems).CollectionChanged += OnSelectedItemsCollectionChanged;
		}

		public event ItemSelectionChangedEventHandler ItemSelectionChanged
		{
			add => AddHandler(ItemSelectionChangedEvent, value);
			remove => RemoveHandler(ItemSelectionChangedEvent, value);
		}

		public string Delimiter { get; set; } = ",";

		public IList SelectedItems { get; }

		public string SelectedValue
		{
			get => (string)GetValue(SelectedValueProperty);
			set => SetValue(SelectedValueProperty, value);
		}

		protected virtual void OnSelectedValueChanged(string oldValue, string newValue)
		{
		}

		private void OnSelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (var item in e.OldItems ?? new object[0])
				RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, false));
			foreach (var item in e.NewItems ?? new object[0])
				RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, true));
			SelectedValue = string.Join(Delimiter, SelectedItems.Cast<object>());
		}
	}
}
