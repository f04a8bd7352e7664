/*
 * Prism event carrying one ITagItem and whether it was inserted or updated, or deleted; both
 * values are fixed when the args are constructed.
 */
using Microsoft.Practices.Prism.Events;
using JalneTro.Shared.Repository;

namespace JalneTro.Shared.Events
{
    public class TagUpdateEvent : CompositePresentationEvent<TagUpdateEventArgs> { }

    public class TagUpdateEventArgs
    {
        public enum EventType
        {
            InsertedOrUpdated,
            Deleted
        }

        public ITagItem Tag { get; }
        public EventType Event { get; }

        public TagUpdateEventArgs(ITagItem tag, EventType eventType)
        {
            Tag = tag;
            Event = eventType;
        }
    }
}
