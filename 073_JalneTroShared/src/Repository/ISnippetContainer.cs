/*
 * A loaded set of snippets, their groups and their binary payloads, together with the current
 * user's identity and admin flags. Members look up single snippets or groups by id, walk groups by
 * parent and usage, resolve auto-text names, and check write access. Because all three type
 * parameters are `out`, a container of concrete types can be used through the base interfaces.
 */
using System;
using System.Collections.Generic;

namespace JalneTro.Shared.Repository
{
    public interface ISnippetContainer<out TSnippetData, out TSnippet, out TSnippetGroup>
        where TSnippetData : ISnippetData
        where TSnippet : ISnippet
        where TSnippetGroup : ISnippetGroup
    {
        bool IsSnippetAdmin { get; }

        bool IsTemplateAdmin { get; }

        IEnumerable<TSnippetData> SnippetDatas { get; }

        IEnumerable<TSnippetGroup> SnippetGroups { get; }

        IEnumerable<TSnippet> Snippets { get; }

        Guid UserId { get; }

        /// <summary>
        /// Security identifiers of the current user, kept as a set so membership checks against
        /// IPermission.SID stay direct.
        /// </summary>
        ISet<string> UserSids { get; }

        int MaxAutoTextNameLength { get; }

        bool CanWriteSnippet(Guid snippetId);

        bool CanWriteSnippetGroup(Guid groupId);

        /// <summary>
        /// The constraints make both converted snippets and converted groups assignable to
        /// TConvertedBase. That lets addToGroup accept either one as a child. The snippet converter
        /// reports through its Successful flag whether its result is usable.
        /// </summary>
        IEnumerable<TConvertedGroup> ConvertHierarchy<TConvertedSnippet, TConvertedGroup, TConvertedBase>(
            Func<TSnippet, (bool Successful, TConvertedSnippet Converted)> snippetConverter,
            Func<TSnippetGroup, TConvertedGroup> snippetGroupConverter,
            Action<TConvertedGroup, TConvertedBase> addToGroup)
            where TConvertedSnippet : TConvertedBase
            where TConvertedGroup : TConvertedBase;

        IEnumerable<TSnippetData> GetDataForSnippet(Guid id);

        /// <summary>
        /// The usage string matches ISnippetGroup.Usage and selects which root group to return.
        /// </summary>
        TSnippetGroup GetRoot(string usage);

        TSnippet GetSnippet(Guid id);

        TSnippetGroup GetSnippetGroup(Guid id);

        IEnumerable<TSnippet> GetSnippetsByGroup(Guid id);

        IEnumerable<TSnippetGroup> GetSubGroups(Guid id);

        bool IsFavorite(Guid id);

        IEnumerable<TSnippet> GetAutoTextSnippets();

        TSnippet GetSnippetByAutoText(string key);

        /// <summary>
        /// The prefix narrows the candidate auto-text names. MaxAutoTextNameLength gives the length
        /// limit that applies to those names.
        /// </summary>
        IEnumerable<string> GetPossibleAutoTextNames(string prefix);
    }
}
