/*
 * Stored document function record in which Id and Name are read-only and the configuration and
 * default flag are writable.
 */
using System;

namespace JalneTro.Shared.Repository
{
    public interface IDocumentFunctionData
    {
        Guid Id { get; }
        string Name { get; }
        string Configuration { get; set; }
        bool IsDefault { get; set; }
    }
}
