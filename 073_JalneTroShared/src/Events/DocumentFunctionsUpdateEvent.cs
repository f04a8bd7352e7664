/*
 * Prism aggregator event whose payload is a sequence of Guid identifiers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;

namespace JalneTro.Shared.Events
{
    public class DocumentFunctionsUpdateEvent : CompositePresentationEvent<IEnumerable<Guid>> { }
}
