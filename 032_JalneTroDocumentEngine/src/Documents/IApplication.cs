/*
 * Identifies an application by id and name, and gives the sender type it corresponds to.
 */
using JalneTro.Shared.Document;

using System;

namespace JalneTro.DocumentEngine.Documents
{
    public interface IApplication
    {
        Guid Id { get; }
        string Name { get; }
        SenderType SenderType { get; }
    }
}
