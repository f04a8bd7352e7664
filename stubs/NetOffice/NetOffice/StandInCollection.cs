// Stand-in for NetOffice.dll (NetOffice core): not a NetOffice type. The list-backed base of the stand-in
// Office collections (Documents, Bookmarks, Recipients, ...): holds what was added, 1-based like Office.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NetOffice
{
    public class StandInCollection<T> : COMObject, IEnumerable<T>
    {
        /// <summary>What the collection holds; whoever drives the stand-in may fill it too.</summary>
        public List<T> InnerList { get; } = new List<T>();

        public int Count => InnerList.Count;

        /// <summary>1-based position, or a key (name, enum value) that <see cref="Matches"/> accepts.</summary>
        public T this[object index]
        {
            get
            {
                if (index != null && index.GetType().IsPrimitive)
                {
                    return InnerList[Convert.ToInt32(index) - 1];
                }

                foreach (var item in InnerList)
                {
                    if (Matches(item, index))
                    {
                        return item;
                    }
                }

                return NotFound(index);
            }
        }

        /// <summary>Whether an item answers to a non-numeric index.</summary>
        protected virtual bool Matches(T item, object key) => false;

        /// <summary>What a missing key gives: Office fails with a COM error.</summary>
        protected virtual T NotFound(object key)
        {
            throw new COMException("The requested member of the collection does not exist.");
        }

        public IEnumerator<T> GetEnumerator() => InnerList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
