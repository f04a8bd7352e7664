/*
 * Read-only view of an attached document function: its own id, the function id, configuration,
 * sort key and a nullable active flag.
 */
using System;

namespace JalneTro.Shared.DocumentFunction
{
    public interface IAttachedDocumentFunction
    {
        Guid Id { get; }
        Guid DocumentFunctionId { get; }
        string Configuration { get; }
        int Sort { get; }
        bool? IsActive { get; }
    }
}
