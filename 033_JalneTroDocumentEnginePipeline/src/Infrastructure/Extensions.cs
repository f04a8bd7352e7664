using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.Infrastructure
{
	public static class Extensions
	{
		/// <summary>
		/// Returns the item so that adding it and using it fit in one expression.
		/// </summary>
		public static T AddAndReturn<T>(this IList<T> list, T item)
		{
			list.Add(item);

			return item;
		}

		/// <summary>
		/// Keys are looked up in other, so other's key comparer decides matches. Values use default
		/// equality. Null arguments throw.
		/// </summary>
		public static bool DictionaryEquals<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> other)
		{
			if (dictionary.Count != other.Count)
				return false;

			foreach (var kvp in dictionary)
			{
				TValue value;
				if (!other.TryGetValue(kvp.Key, out value) ||
					!EqualityComparer<TValue>.Default.Equals(kvp.Value, value))
					return false;
			}

			return true;
		}

		public static T[] WrapInArray<T>(this T input)
		{
			return new T[] { input };
		}

		public static void Sort<TElement, TKey>(this ObservableCollection<TElement> collection, Func<TElement, TKey> keySelector, bool sortAscending)
		{
			// OrderBy and OrderByDescending are stable, so items with equal keys keep their
			// relative order.
			var sortedArray = sortAscending ? collection.OrderBy(keySelector).ToArray() : collection.OrderByDescending(keySelector).ToArray();

			collection.Sort(sortedArray);
		}

		/// <summary>
		/// sortedArray must be a separate snapshot, because the collection is cleared before it is
		/// read.
		/// </summary>
		public static void Sort<TElement>(this ObservableCollection<TElement> collection, TElement[] sortedArray)
		{
			// Clear raises one Reset notification, and each Add below raises its own.
			collection.Clear();

			foreach (var element in sortedArray)
				collection.Add(element);
		}

		/// <summary>
		/// Does an insert into a presorted list. In contrast to the list, the value gets inserted in an ordered fashion
		/// </summary>
		public static void InsertIntoSortedList<TElement, TKey>(this IList<TElement> sortedList, TElement value, Func<TElement, TKey> keySelector)
		{
			var key = keySelector(value);

			for (int i = 0; i < sortedList.Count; i++)
			{
				// Using <= puts the value before the first equal key. For example, inserting 3
				// into [1,3,3,5] places it at index 1.
				if (Comparer<TKey>.Default.Compare(key, keySelector(sortedList[i])) <= 0)
				{
					sortedList.Insert(i, value);
					return; //That way an insert into a presorted list remains sorted
				}
			}

			// Reached when the list is empty or the key is greater than every existing key.
			sortedList.Add(value);
		}

		/// <summary>
		/// Merges two sorted lists. In contrast to the list, the value gets inserted in an ordered fashion
		/// </summary>
		public static void MergeSortedLists<TElement, TKey>(this IList<TElement> sortedTargetList, IEnumerable<TElement> listToMerge, Func<TElement, TKey> keySelector)
		{
			// listToMerge must itself be sorted ascending, because each value is compared only
			// against targets from the current position onward.
			var enumerator = listToMerge.GetEnumerator();

			var hasMore = enumerator.MoveNext();
			for (int i = 0; i < sortedTargetList.Count && hasMore; i++)
			{
				var value = enumerator.Current;

				if (Comparer<TKey>.Default.Compare(keySelector(value), keySelector(sortedTargetList[i])) <= 0)
				{
					// After the insert, i++ lands on the same target element again, so the next
					// value is tested against it. Count grows with each insert.
					sortedTargetList.Insert(i, value);

					hasMore = enumerator.MoveNext();
				}
			}

			// Values larger than every target are appended in their incoming order.
			while (hasMore)
			{
				sortedTargetList.Add(enumerator.Current);

				hasMore = enumerator.MoveNext();
			}
		}
	}
}
