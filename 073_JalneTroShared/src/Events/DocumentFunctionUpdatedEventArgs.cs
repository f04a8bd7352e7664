/*
 * Immutable event data carrying one Guid, set at construction and read-only afterward.
 */
namespace JalneTro.Shared.Events
{
    using System;

    public class DocumentFunctionUpdatedEventArgs
    {
        public DocumentFunctionUpdatedEventArgs(Guid id)
        {
            this.Id = id;
        }

        public Guid Id { get; }
    }
}
