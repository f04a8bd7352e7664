// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: region behaviors and their factory.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Something that watches or changes a region once attached to it.
    /// </summary>
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    /// <summary>
    /// Base of region behaviors: <see cref="OnAttach"/> runs when the behavior is attached to <see cref="Region"/>.
    /// </summary>
    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach()
        {
            if (this.Region == null)
            {
                throw new InvalidOperationException("The behavior has no region to attach to.");
            }

            this.OnAttach();
        }

        protected abstract void OnAttach();
    }

    /// <summary>
    /// The behaviors attached to every new region, by key.
    /// </summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        IRegionBehavior CreateFromKey(string key);
    }

    /// <summary>
    /// Keeps behavior types by key and creates them through the service locator, so their imports are satisfied.
    /// </summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly List<KeyValuePair<string, Type>> registrations = new List<KeyValuePair<string, Type>>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
            {
                throw new ArgumentException(behaviorType + " is no IRegionBehavior.", nameof(behaviorType));
            }

            if (!this.registrations.Exists(r => r.Key == behaviorKey))
            {
                this.registrations.Add(new KeyValuePair<string, Type>(behaviorKey, behaviorType));
            }
        }

        public IRegionBehavior CreateFromKey(string key)
        {
            Type type = this.registrations.Find(r => r.Key == key).Value;
            if (type == null)
            {
                throw new ArgumentException("No behavior is registered under '" + key + "'.", nameof(key));
            }

            return (IRegionBehavior)ServiceLocator.Current.GetInstance(type);
        }

        public IEnumerator<string> GetEnumerator()
        {
            return this.registrations.ConvertAll(r => r.Key).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
