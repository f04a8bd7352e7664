using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;

namespace JalneTro.Server.RecipientAddresses.ResourceProviders {
    /// <summary>This class represents a ResourceProvider for the RecipientAddresses</summary>
    public abstract class ResourceProvider<T> where T : class {
        /// <summary>Returns the default Resource</summary>
        public abstract T GetDefault { get; }

        /// <summary>Method to set the default Resource</summary>
        public abstract void SetDefault();

        protected ResourceProvider() {
            Resource = new ObservableCollection<T>();
        }

        /// <summary>The resource list</summary>
        protected ObservableCollection<T> Resource { get; set; }

        /// <summary>Used as a filter for the resource. By default only returns the Default Resource.</summary>
        /// <param name="item">Specific Resource to filter</param>
        /// <returns>True when item is the default Resource otherwise false</returns>
        public virtual bool FilterDefault(T item) {
            // With T constrained to class, == compares references, not Equals. With no default, a
            // null item also matches.
            return item == GetDefault;
        }

        /// <summary>Adds an Resource</summary>
        /// <param name="item">Resource to add</param>
        public void Add(T item) {
            // Duplicates are found with T's Equals in a linear scan. Field items with a null or
            // empty DisplayName are never stored; other types are always added.
            if (!Resource.Contains(item, new EqualityComparator<T>((x, y) => x.Equals(y)))) {
                if (typeof(Field).IsAssignableFrom(typeof(T))) {
                    if (!string.IsNullOrEmpty((item as Field).DisplayName)) {
                        Resource.Add(item);
                    }
                } else {
                    Resource.Add(item);
                }
            }
        }

        /// <summary>Adds a list of Resources to the resourcelist</summary>
        /// <param name="item">List, which sould be added</param>
        protected void AddAll(IEnumerable<T> item) {
            // A null sequence adds nothing.
            if (item == null) {
                return;
            }

            foreach (T property in item) {
                Add(property);
            }
        }

        /// <summary>Gets all Resources</summary>
        /// <returns>Resources as an ObservableCollection</returns>
        public virtual ObservableCollection<T> Get() {
            // The live list, not a copy; changes by callers affect the provider.
            return Resource;
        }
    }
}
