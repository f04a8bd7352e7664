// Stand-in for Fluent.Ribbon, which no registry serves: keeps a control's element collection in step with the list that shows it.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Fluent
{
    internal static class CollectionMirror
    {
        /// <summary>Every later add, remove, move or clear on <paramref name="source"/> is done on <paramref name="target"/> too.</summary>
        public static void MirrorTo<T>(this ObservableCollection<T> source, IList target)
        {
            source.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    target.Clear();
                }

                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        target.Remove(item);
                    }
                }

                if (e.NewItems != null)
                {
                    var index = e.NewStartingIndex < 0 ? target.Count : e.NewStartingIndex;
                    foreach (var item in e.NewItems)
                    {
                        target.Insert(index++, item);
                    }
                }
            };
        }
    }
}
