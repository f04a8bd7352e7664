using System;
using System.Collections.Generic;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary>Equality comparer built from a comparison delegate, for Contains and similar calls.</summary>
    public class EqualityComparator<T> : IEqualityComparer<T> {
        private readonly Func<T, T, bool> equals;

        /// <param name="equals">Decides whether two items are equal.</param>
        public EqualityComparator(Func<T, T, bool> equals) {
            this.equals = equals;
        }

        public bool Equals(T x, T y) {
            return equals(x, y);
        }

        /// <summary>
        /// The same hash for every item, since the delegate's notion of equality is not known;
        /// hashed lookups then fall back to Equals.
        /// </summary>
        public int GetHashCode(T obj) {
            return 0;
        }
    }
}
