/*
 * Prism aggregator event whose payload is an IDocumentFunctionModule, with no further members.
 */
using Microsoft.Practices.Prism.Events;
using JalneTro.Shared.DocumentFunction;
using System.Windows;
using JalneTro.Shared.Repository;

namespace JalneTro.Shared.Events
{
    public class CommandFinishedEvent : CompositePresentationEvent<IDocumentFunctionModule> { }
}
