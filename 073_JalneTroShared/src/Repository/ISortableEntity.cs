/*
 * Shared ordering key and identity for snippets and groups.
 */
namespace JalneTro.Shared.Repository
{
    using System;
    
    public interface ISortableEntity
    {
        int Sort { get; }

        Guid Id { get; }
    }
}
