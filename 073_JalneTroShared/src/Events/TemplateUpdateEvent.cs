/*
 * Prism event reporting a template change, identified by Id and TemplateId. Its EventType says
 * whether the template was inserted or updated, deleted, or had its blob or preview updated.
 * RaiseTemplateUpdate builds the args and publishes them on the TemplateUpdateEvent instance that
 * the aggregator hands out, so publishers need no other setup.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace JalneTro.Shared.Events
{
    public class TemplateUpdateEvent : CompositePresentationEvent<TemplateUpdateEventArgs>
    {
    }

    public class TemplateUpdateEventArgs
    {
        public enum EventType
        {
            InsertedOrUpdated,
            Deleted,
            UpdatedBlob,
            UpdatedPreview,
        }
        public EventType Event { get; }

        public Guid Id { get; }
        public Guid TemplateId{ get; }

        public TemplateUpdateEventArgs(Guid id, Guid templateId, EventType eventType)
        {
            Id = id;
            TemplateId = templateId;
            Event = eventType;
        }
    }

    public static class TemplateUpdateEventExtensions
    {
        public static void RaiseTemplateUpdate(this IEventAggregator eventAggregator, Guid id, Guid templateId, TemplateUpdateEventArgs.EventType eventType)
        {
            eventAggregator.GetEvent<TemplateUpdateEvent>().Publish(new TemplateUpdateEventArgs(id, templateId, eventType));
        }
    }
}
