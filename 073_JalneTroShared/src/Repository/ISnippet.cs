/*
 * A sortable snippet placed in a group, with per-SID permissions and an optional auto-text name.
 */
namespace JalneTro.Shared.Repository
{
    using System;
    using System.Collections.Generic;

    public interface ISnippet : ISortableEntity
    {
        Guid SnippetGroupId { get; }

        Guid SnippetId { get; }

        IEnumerable<IPermission> Permissions { get; }

        bool IsAutoText { get; }

        string AutoTextName { get; }
    }
}
