using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using JalneTro.Shared;

namespace JalneTro.UI.Components.Infrastructure
{
	/// <summary>
	/// A view model that records whether it was edited: every property change marks it
	/// <see cref="Changed"/> unless the property is untracked or tracking is suppressed. Tracked
	/// child view models and collections (adds, removes, item changes) mark it too, and their
	/// validity is part of <see cref="IsValid"/>.
	/// </summary>
	public abstract class ChangeViewModel : BaseViewModel
	{
		private readonly HashSet<string> _untracked = new HashSet<string> { nameof(Changed), nameof(IsValid), nameof(Error) };
		private readonly List<ChangeViewModel> _children = new List<ChangeViewModel>();
		private readonly List<INotifyCollectionChanged> _collections = new List<INotifyCollectionChanged>();
		private int _suppressed;
		private bool _changed;

		/// <summary>
		/// Setting it announces it every time, so the owner of a tracked view model is marked again
		/// on each edit even after the owner alone was reset.
		/// </summary>
		public bool Changed
		{
			get => _changed;
			set
			{
				_changed = value;
				RaisePropertyChanged(nameof(Changed));
			}
		}

		public override bool IsValid =>
			base.IsValid
			&& _children.All(c => c.IsValid)
			&& _collections.SelectMany(c => ((IEnumerable)c).OfType<BaseViewModel>()).All(i => i.IsValid);

		protected override void RaisePropertyChanged(string propertyName)
		{
			base.RaisePropertyChanged(propertyName);
			MarkChanged(propertyName);
		}

		private void MarkChanged(string propertyName = null)
		{
			if (_suppressed == 0 && (propertyName == null || !_untracked.Contains(propertyName)))
			{
				Changed = true;
			}
		}

		/// <summary>
		/// Clears Changed here, on the tracked view models and on the view models in the tracked
		/// collections.
		/// </summary>
		public void ResetChanged()
		{
			foreach (var child in _children.ToArray())
			{
				child.ResetChanged();
			}

			foreach (var item in _collections.SelectMany(c => ((IEnumerable)c).OfType<ChangeViewModel>()).ToArray())
			{
				item.ResetChanged();
			}

			Changed = false;
		}

		public void SuppressChangeTracking(Action action)
		{
			_suppressed++;
			try
			{
				action();
			}
			finally
			{
				_suppressed--;
			}
		}

		public async Task SuppressChangeTracking(Func<Task> action)
		{
			_suppressed++;
			try
			{
				await action();
			}
			finally
			{
				_suppressed--;
			}
		}

		public override void Refresh(string propertyName)
		{
			SuppressChangeTracking(() => base.Refresh(propertyName));
		}

		protected void Untrack(string propertyName)
		{
			_untracked.Add(propertyName);
		}

		protected T Track<T>(T child) where T : ChangeViewModel
		{
			if (!_children.Contains(child))
			{
				_children.Add(child);
				child.PropertyChanged += Child_PropertyChanged;
				UpdateIsValid();
			}

			return child;
		}

		protected void RemoveTracking(ChangeViewModel child)
		{
			if (_children.Remove(child))
			{
				child.PropertyChanged -= Child_PropertyChanged;
				UpdateIsValid();
			}
		}

		protected T TrackCollection<T>(T collection) where T : INotifyCollectionChanged
		{
			if (!_collections.Contains(collection))
			{
				_collections.Add(collection);
				collection.CollectionChanged += Collection_CollectionChanged;
				if (collection is IItemObservableCollection items)
				{
					items.ItemPropertyChanged += Child_PropertyChanged;
				}

				UpdateIsValid();
			}

			return collection;
		}

		protected void UntrackCollection(INotifyCollectionChanged collection)
		{
			if (_collections.Remove(collection))
			{
				collection.CollectionChanged -= Collection_CollectionChanged;
				if (collection is IItemObservableCollection items)
				{
					items.ItemPropertyChanged -= Child_PropertyChanged;
				}

				UpdateIsValid();
			}
		}

		private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			MarkChanged();
			UpdateIsValid();
		}

		/// <summary>
		/// A tracked view model marks this one when it is marked itself; any other item marks it
		/// with every property change.
		/// </summary>
		private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IsValid))
			{
				UpdateIsValid();
			}

			if (sender is ChangeViewModel child)
			{
				if (e.PropertyName == nameof(Changed) && child.Changed)
				{
					MarkChanged();
				}
			}
			else if (e.PropertyName != nameof(IsValid))
			{
				MarkChanged();
			}
		}
	}
}
