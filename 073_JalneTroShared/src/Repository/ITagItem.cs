/*
 * Marks an item that can be identified by a Guid.
 */
using System;

namespace JalneTro.Shared.Repository
{
    public interface ITagItem
    {
        Guid Id { get; }
    }
}
