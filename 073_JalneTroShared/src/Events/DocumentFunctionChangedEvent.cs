/*
 * Prism aggregator event whose payload is a DocumentFunctionUpdatedEventArgs; publishers and
 * subscribers meet only through the aggregator.
 */
using Microsoft.Practices.Prism.Events;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Repository;
using System.Windows;

namespace JalneTro.Shared.Events
{
    public class DocumentFunctionChangedEvent : CompositePresentationEvent<DocumentFunctionUpdatedEventArgs> { }
}
