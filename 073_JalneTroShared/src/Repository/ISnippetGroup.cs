/*
 * A sortable snippet group in a tree, tagged with a usage and permissions.
 */
namespace JalneTro.Shared.Repository
{
    using System;
    using System.Collections.Generic;

    public interface ISnippetGroup : ISortableEntity
    {
        /// <summary>
        /// Null for a group with no parent.
        /// </summary>
        Guid? ParentId { get; }

        string Usage { get; }

        IEnumerable<IPermission> Permissions { get; }
    }
}
