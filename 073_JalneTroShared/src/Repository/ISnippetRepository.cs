/*
 * Builds a snippet container. The params array lets callers pass any number of snippet ids.
 */
using System;

namespace JalneTro.Shared.Repository
{
    public interface ISnippetRepository<out TSnippetData, out TSnippet, out TSnippetGroup>
        where TSnippetData : ISnippetData
        where TSnippet : ISnippet
        where TSnippetGroup : ISnippetGroup
    {

        ISnippetContainer<TSnippetData, TSnippet, TSnippetGroup> GetSnippetContainer(params Guid[] snippetIds);
    }
}
