/*
 * Keeps snippets, snippet groups, per-snippet data and favorite snippet ids in memory, with
 * several lookup indexes kept in step: by Id, by SnippetId, by group, by parent group, and by
 * lowercased auto-text name with a prefix tree and a name-length histogram. The full constructor
 * fills the indexes through the private Add methods and then validates the tree. A serializer that
 * skips constructors fills them through the data-member property setters, which call InitFields
 * first so that null indexes get created. Reads answer from the indexes, ConvertHierarchy walks
 * each usage root in Sort order, RemoveHierarchy deletes a subtree from every index, and the write
 * checks go from usage to admin flags, then SID permissions, then parent groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections;
using JalneTro.Shared.NetStandard.Collections.Extensions;

namespace JalneTro.Shared.Repository
{
    [Serializable]
    [DataContract]
    [KnownType(typeof(HashSet<string>))]
    public class SnippetContainer<TSnippetData, TSnippet, TSnippetGroup> : ISnippetContainer<TSnippetData, TSnippet, TSnippetGroup> where TSnippetData : ISnippetData
        where TSnippet : ISnippet
        where TSnippetGroup : ISnippetGroup
    {
        /// <summary>
        /// Keyed by the snippet's Id, unlike the multi-value index below, where several snippets
        /// may share one SnippetId.
        /// </summary>
        private Dictionary<Guid, TSnippet> _snippetsById;
        [NonSerialized] private MultiValueDictionary<Guid, TSnippet> _snippetsBySnippetId;
        [NonSerialized] private MultiValueDictionary<Guid, TSnippet> _snippetsByGroupId;
        [NonSerialized] private MultiValueDictionary<Guid, TSnippetData> _snippetDatasBySnippet;
        private Dictionary<Guid, TSnippetGroup> _groupsById;
        [NonSerialized] private MultiValueDictionary<Guid?, TSnippetGroup> _groupsByParentId;
        /// <summary>
        /// Maps an auto-text name length to how many names have that length, so that
        /// _maxAutoTextLength can be recomputed when the longest name is removed.
        /// </summary>
        private Dictionary<Int32, Int32> _autoTextLengthCounts = new Dictionary<Int32, Int32>();
        private Dictionary<string, TSnippet> _snippetsByAutoTextName;
        /// <summary>
        /// Holds SnippetId values rather than Id values, so one favorite covers every snippet
        /// sharing that SnippetId.
        /// </summary>
        private HashSet<Guid> _favorites;
        [NonSerialized] private PrefixTree _autoTextPrefixTree;
        private int _maxAutoTextLength;

        #region Filling

        public SnippetContainer()
        {
            this.InitFields();
        }

        /// <summary>
        /// Creates only the fields that are still null, so repeated calls from each Add method keep
        /// the existing contents.
        /// </summary>
        private void InitFields()
        {
            this._snippetsById = this._snippetsById ?? new Dictionary<Guid, TSnippet>();
            this._snippetsBySnippetId = this._snippetsBySnippetId ?? new MultiValueDictionary<Guid, TSnippet>();
            this._snippetsByGroupId = this._snippetsByGroupId ?? new MultiValueDictionary<Guid, TSnippet>();
            this._snippetDatasBySnippet = this._snippetDatasBySnippet ?? new MultiValueDictionary<Guid, TSnippetData>();

            this._groupsById = this._groupsById ?? new Dictionary<Guid, TSnippetGroup>();
            this._groupsByParentId = this._groupsByParentId ?? new MultiValueDictionary<Guid?, TSnippetGroup>();

            this._snippetsByAutoTextName = this._snippetsByAutoTextName ?? new Dictionary<string, TSnippet>();
            this._favorites = this._favorites ?? new HashSet<Guid>();

            this._autoTextPrefixTree = this._autoTextPrefixTree ?? new PrefixTree();
            // Field initializers do not run when an object is created without a constructor, so
            // the histogram can be null here; the maximum is reset with it so the two stay
            // consistent.
            if (_autoTextLengthCounts == null)
            {
                _maxAutoTextLength = 0;
            }

            this._autoTextLengthCounts = this._autoTextLengthCounts ?? new Dictionary<Int32, Int32>();
        }

        /// <summary>
        /// Validation needs every index filled, so snippets, groups, data and favorites are all
        /// added first; the user and admin values are set only after the tree passes.
        /// </summary>
        public SnippetContainer(IEnumerable<TSnippet> snippets, IEnumerable<TSnippetGroup> groups, IEnumerable<TSnippetData> data,
            IEnumerable<Guid> favorites, bool isTemplateAdmin, bool isSnippetAdmin, Guid userId, ISet<string> userSids)
        {
            this.AddSnippets(snippets);
            this.AddSnippetGroups(groups);
            this.AddSnippetData(data);
            this.AddFavorites(favorites);

            this.ValidateTree();

            this.IsTemplateAdmin = isTemplateAdmin;
            this.IsSnippetAdmin = isSnippetAdmin;
            this.UserId = userId;
            this.UserSids = userSids;
        }

        public IEnumerable<TSnippetData> GetDataForSnippet(Guid id)
        {
            return this._snippetDatasBySnippet.GetOrEmpty(id);
        }

        /// <summary>
        /// Throws NotSupportedException when a snippet or group points to a missing group, when a
        /// root group has a usage name outside SnippetUsage, or when a favorite has no snippet with
        /// that SnippetId.
        /// </summary>
        private void ValidateTree()
        {
            var groupIdsInSnippets = this._snippetsById.Values.Select(s => s.SnippetGroupId)
                .Concat(this._groupsById.Values.Where(g => g.ParentId.HasValue).Select(g => g.ParentId.Value)).ToHashSet();
            foreach (var groupIdsInSnippet in groupIdsInSnippets)
            {
                if (!_groupsById.ContainsKey(groupIdsInSnippet))
                {
                    throw new NotSupportedException(
                        $"A snippet with parent {groupIdsInSnippet} exists but this snippet group is missing!");
                }
            }

            var types = System.Enum.GetValues(typeof(SnippetUsage)).Cast<SnippetUsage>().Select(s => s.ToString()).ToSet();
            foreach (var type in types)
            {
                // The result is discarded: GetRoot is called for its SingleOrDefault, which throws
                // when two root groups share one usage.
                GetRoot(type);
            }

            if (this._groupsByParentId[null].Any(t => !types.Contains(t.Usage)))
            {
                throw new NotSupportedException("A root group with an unknown usage group exists.");
            }

            if (_favorites.Any(fav => !this._snippetsBySnippetId.Contains(fav)))
            {
                throw new NotSupportedException("Invisible favs");
            }
        }

        /// <summary>
        /// No check that a snippet with this SnippetId exists; a duplicate id is ignored by the
        /// set.
        /// </summary>
        public void AddFavorite(Guid snippetId)
        {
            this._favorites.Add(snippetId);
        }

        /// <summary>
        /// Yields one converted tree per SnippetUsage value that has a root group, in enum order;
        /// because of yield the conversion runs only as the caller enumerates. TS and TGroup both
        /// derive from TBase, so addToGroup takes either a subgroup or a snippet.
        /// </summary>
        public IEnumerable<TGroup> ConvertHierarchy<TS, TGroup, TBase>(
            Func<TSnippet, (bool Successful, TS Converted)> snippetConverter,
            Func<TSnippetGroup, TGroup> snippetGroupConverter, Action<TGroup, TBase> addToGroup)
            where TS : TBase where TGroup : TBase
        {
            foreach (SnippetUsage usage in System.Enum.GetValues(typeof(SnippetUsage)))
            {
                TSnippetGroup rootSnippetGroup = this.GetRoot(usage.ToString());
                if (rootSnippetGroup != null)
                {
                    yield return ConvertHierarchyInternal(snippetConverter, snippetGroupConverter, addToGroup, rootSnippetGroup);
                }
            }
        }

        private TGroup ConvertHierarchyInternal<TS, TGroup, TBase>(
            Func<TSnippet, (bool Successful, TS Converted)> snippetConverter,
            Func<TSnippetGroup, TGroup> snippetGroupConverter, Action<TGroup, TBase> addToGroup,
            TSnippetGroup snippetGroup)
            where TS : TBase where TGroup : TBase
        {
            var group = snippetGroupConverter(snippetGroup);
            // Subgroups and snippets are merged and ordered by Sort; OrderBy is stable, so on
            // equal Sort a subgroup comes before a snippet. Example: subgroup Sort 2 and snippets
            // Sort 1 and 3 give snippet 1, subgroup, snippet 3. Entries not implementing
            // ISortableEntity are dropped by OfType.
            foreach (var sortableEntity in this._groupsByParentId.GetOrEmpty(snippetGroup.Id).OfType<ISortableEntity>() //aufsteigend nach Sortierungszahl sortiert
                .Concat(this._snippetsByGroupId.GetOrEmpty(snippetGroup.Id).OfType<ISortableEntity>()).OrderBy(s => s.Sort))
            {
                if (sortableEntity is TSnippetGroup subGroup)
                {
                    addToGroup(@group, ConvertHierarchyInternal<TS, TGroup, TBase>(snippetConverter, snippetGroupConverter,
                        addToGroup, subGroup));
                }
                else if (sortableEntity is TSnippet snippet)
                {
                    var converted = snippetConverter(snippet);
                    // A snippet whose conversion fails is left out of the group without error.
                    if (converted.Successful)
                    {
                        addToGroup(@group, converted.Converted);
                    }
                }
            }

            return group;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate Id. Auto-text names are stored lowercased and the
        /// last snippet with a given name wins the name lookup.
        /// </summary>
        private void AddSnippets(IEnumerable<TSnippet> allSnippets)
        {
            this.InitFields();
            foreach (var snippet in allSnippets)
            {
                this._snippetsById.Add(snippet.Id, snippet);
                this._snippetsBySnippetId.Add(snippet.SnippetId, snippet);
                this._snippetsByGroupId.Add(snippet.SnippetGroupId, snippet);

                if (snippet.IsAutoText)
                {
                    var autoTextNameLower = snippet.AutoTextName.ToLowerInvariant();
                    this._snippetsByAutoTextName[autoTextNameLower] = snippet;
                    this._autoTextPrefixTree.Add(autoTextNameLower);
                    AddAutoTextNameLength(autoTextNameLower.Length);
                }
            }
        }

        /// <summary>
        /// Example: after lengths 3 and 5 the counts are {3:1, 5:1} and the maximum is 5; adding 3
        /// again gives {3:2, 5:1}.
        /// </summary>
        private void AddAutoTextNameLength(int length)
        {
            var count = 1;
            if (_autoTextLengthCounts.ContainsKey(length))
            {
                count = _autoTextLengthCounts[length] + 1;
            }

            if (_maxAutoTextLength < length)
            {
                _maxAutoTextLength = length;
            }

            this._autoTextLengthCounts[length] = count;
        }

        /// <summary>
        /// A length not in the histogram is ignored. Example: counts {3:1, 5:1}, removing 5 drops
        /// that entry and recomputes the maximum to 3; removing the last length gives 0 through
        /// DefaultIfEmpty.
        /// </summary>
        private void RemoveAutoTextNameLength(int length)
        {
            if (_autoTextLengthCounts.ContainsKey(length))
            {
                var count = _autoTextLengthCounts[length] - 1;
                if (count == 0)
                {
                    _autoTextLengthCounts.Remove(length);
                    if (length == _maxAutoTextLength)
                    {
                        _maxAutoTextLength = _autoTextLengthCounts.Keys.DefaultIfEmpty(0).Max();
                    }
                }
                else
                {
                    this._autoTextLengthCounts[length] = count;
                }
            }
        }

        /// <summary>
        /// Groups with a null ParentId are stored under the null key and are the roots GetRoot
        /// searches; a duplicate Id throws.
        /// </summary>
        private void AddSnippetGroups(IEnumerable<TSnippetGroup> snippetGroups)
        {
            this.InitFields();
            foreach (var snippetGroup in snippetGroups)
            {
                this._groupsById.Add(snippetGroup.Id, snippetGroup);
                this._groupsByParentId.Add(snippetGroup.ParentId, snippetGroup);
            }
        }

        private void AddSnippetData(IEnumerable<TSnippetData> allSnippetDatas)
        {
            this.InitFields();
            foreach (var snippetData in allSnippetDatas)
            {
                this._snippetDatasBySnippet.Add(snippetData.SnippetId, snippetData);
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Takes a snippet Id, maps it to its SnippetId and checks that against the favorites; an
        /// unknown Id gives false.
        /// </summary>
        public bool IsFavorite(Guid id)
        {
            return _snippetsById.TryGetValue(id, out var snippet) &&
                   _favorites.Contains(snippet.SnippetId);
        }

        /// <summary>
        /// Stored names are lowercase and the key is looked up as given, so a caller must lowercase
        /// it to match.
        /// </summary>
        public TSnippet GetSnippetByAutoText(string key)
        {
            return this._snippetsByAutoTextName.GetOrDefault(key);
        }

        public IEnumerable<string> GetAllAutoTextKeysWithPrefix(string key)
        {
            return this._autoTextPrefixTree.GetMatchingWords(key);
        }

        private void AddFavorites(IEnumerable<Guid> snippetIds)
        {
            this.InitFields();
            this._favorites.AddRange(snippetIds);
        }

        /// <summary>
        /// Returns default when no root group has this usage and throws when more than one does.
        /// </summary>
        public TSnippetGroup GetRoot(string usage)
        {
            return this._groupsByParentId[null].SingleOrDefault(g => g.Usage == usage);
        }

        /// <summary>
        /// Depth first: the group's snippets, then each child subtree, then the group itself.
        /// ToArray copies each list first because the removals change the collections being
        /// enumerated.
        /// </summary>
        public void RemoveHierarchy(TSnippetGroup snippetGroup)
        {
            RemoveSnippets(this._snippetsByGroupId.GetOrEmpty(snippetGroup.Id).ToArray());
            foreach (var childGroup in this._groupsByParentId.GetOrEmpty(snippetGroup.Id).ToArray())
            {
                RemoveHierarchy(childGroup);
            }

            this._groupsById.Remove(snippetGroup.Id);
            this._groupsByParentId.RemoveValue(snippetGroup.ParentId, snippetGroup);
        }

        private void RemoveSnippets(IEnumerable<TSnippet> snippets)
        {
            foreach (var snippet in snippets)
            {
                this._snippetsByGroupId.RemoveValue(snippet.SnippetGroupId, snippet);
                this._snippetsBySnippetId.RemoveValue(snippet.SnippetId, snippet);
                this._snippetsById.Remove(snippet.Id);
                this._snippetDatasBySnippet.RemoveAll(snippet.Id);

                // Favorites and auto-text entries belong to the shared SnippetId, so they are
                // dropped only once the last snippet with that SnippetId is gone.
                if (!this._snippetsBySnippetId.Contains(snippet.SnippetId))
                {
                    this._favorites.Remove(snippet.SnippetId);

                    if (snippet.IsAutoText)
                    {
                        var autoTextNameLower = snippet.AutoTextName.ToLowerInvariant();
                        this._snippetsByAutoTextName.Remove(autoTextNameLower);
                        this._autoTextPrefixTree.Remove(autoTextNameLower);
                        this.RemoveAutoTextNameLength(autoTextNameLower.Length);
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter exposes the live dictionary values; the setter clears the main indexes and
        /// rebuilds them through AddSnippets.
        /// </summary>
        [DataMember]
        public ICollection<TSnippet> Snippets
        {
            get => this._snippetsById.Values;
            set
            {
                this._snippetsById?.Clear();
                this._snippetsByGroupId?.Clear();
                this._snippetsBySnippetId?.Clear();
                this.AddSnippets(value);
            }
        }

        [IgnoreDataMember]
        IEnumerable<TSnippet> ISnippetContainer<TSnippetData, TSnippet, TSnippetGroup>.Snippets => Snippets;

        [DataMember]
        public ICollection<TSnippetGroup> SnippetGroups
        {
            get => this._groupsById.Values;
            set
            {
                this._groupsById?.Clear();
                this._groupsByParentId?.Clear();
                this.AddSnippetGroups(value);
            }
        }

        [IgnoreDataMember]
        IEnumerable<TSnippetGroup> ISnippetContainer<TSnippetData, TSnippet, TSnippetGroup>.SnippetGroups => SnippetGroups;

        [DataMember]
        public ICollection<TSnippetData> SnippetDatas
        {
            // Unlike the other properties, this getter returns a copied list, so changes to it do
            // not reach the index.
            get => this._snippetDatasBySnippet.Values.ToList();
            set
            {
                this._snippetDatasBySnippet?.Clear();
                this.AddSnippetData(value);
            }
        }

        [IgnoreDataMember]
        IEnumerable<TSnippetData> ISnippetContainer<TSnippetData, TSnippet, TSnippetGroup>.SnippetDatas => SnippetDatas;

        [DataMember]
        public ICollection<Guid> Favorites
        {
            // Returns the live set, so changes through this property change the favorites
            // directly.
            get => this._favorites;
            set
            {
                this._favorites?.Clear();
                this.AddFavorites(value);
            }
        }

        [DataMember]
        public bool IsTemplateAdmin { get; set; }

        [DataMember]
        public bool IsSnippetAdmin { get; set; }

        [DataMember]
        public Guid UserId { get; set; }

        [DataMember]
        public ISet<string> UserSids { get; set; }

        /// <summary>
        /// Designer groups need IsTemplateAdmin, Private groups are always writable, and any other
        /// usage besides Public throws. A non-admin on a Public group needs a SID with modify
        /// permission on this group or, recursively, on one of its parents; reaching the root gives
        /// false. Example: non-admin, no match here, parent grants modify to one of UserSids, so
        /// true. An unknown groupId throws from the dictionary indexer.
        /// </summary>
        public bool CanWriteSnippetGroup(Guid groupId)
        {
            var group = this._groupsById[groupId];
            var groupUsage = group.Usage;
            if (groupUsage == "Designer")
            {
                return IsTemplateAdmin;
            }

            if (groupUsage == "Private")
            {
                return true;
            }

            if (groupUsage == "Public")
            {
                if (IsSnippetAdmin)
                {
                    return true;
                }
            }
            else
            {
                throw new InvalidOperationException($"Unknown TSnippet group usage {@group.Id}");
            }

            if (@group.Permissions.Any(s=> UserSids.Contains(s.SID) && s.HasModifyPermission))
            {
                return true;
            }

            if (!@group.ParentId.HasValue)
            {
                return false;
            }

            return CanWriteSnippetGroup(@group.ParentId.Value);
        }

        /// <summary>
        /// Applies the same usage rules to the snippet's group, then checks the snippet's own
        /// permissions before falling back to the group chain in CanWriteSnippetGroup.
        /// </summary>
        public bool CanWriteSnippet(Guid snippetId)
        {
            var snippet = this._snippetsById[snippetId];
            var group = this._groupsById[snippet.SnippetGroupId];
            var groupUsage = group.Usage;
            if (groupUsage == "Designer")
            {
                return IsTemplateAdmin;
            }

            if (groupUsage == "Private")
            {
                return true;
            }

            if (groupUsage == "Public")
            {
                if (IsSnippetAdmin)
                {
                    return true;
                }
            }
            else
            {
                throw new InvalidOperationException($"Unknown TSnippet group usage {group.Id}");
            }

            if (snippet.Permissions.Any(s => UserSids.Contains(s.SID) && s.HasModifyPermission))
            {
                return true;
            }

            return CanWriteSnippetGroup(snippet.SnippetGroupId);
        }

        public TSnippet GetSnippet(Guid id)
        {
            return _snippetsById.GetOrDefault(id);
        }

        public TSnippetGroup GetSnippetGroup(Guid id)
        {
            return _groupsById.GetOrDefault(id);
        }

        public IEnumerable<TSnippetGroup> GetSubGroups(Guid id)
        {
            return _groupsByParentId.GetOrEmpty(id);
        }

        public IEnumerable<TSnippet> GetSnippetsByGroup(Guid id)
        {
            return _snippetsByGroupId.GetOrEmpty(id);
        }

        /// <summary>
        /// One snippet per lowercased auto-text name, since later snippets replaced earlier ones
        /// with the same name.
        /// </summary>
        public IEnumerable<TSnippet> GetAutoTextSnippets()
        {
            return this._snippetsByAutoTextName.Values;
        }

        /// <summary>
        /// Gives the same result as GetAllAutoTextKeysWithPrefix.
        /// </summary>
        public IEnumerable<string> GetPossibleAutoTextNames(string prefix)
        {
            return this._autoTextPrefixTree.GetMatchingWords(prefix);
        }

        /// <summary>
        /// Length of the longest lowercased auto-text name, or 0 when there is none.
        /// </summary>
        public int MaxAutoTextNameLength => this._maxAutoTextLength;

        #endregion
    }
}
