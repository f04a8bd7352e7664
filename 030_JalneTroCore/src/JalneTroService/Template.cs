using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using MessagePack;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Shared;
using JalneTro.Shared.Connect;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Enum;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Repository;

namespace JalneTro.Core.JalneTroService
{
    /// <summary>
    /// One version of a template. Versions of one template share the TemplateId; at most one of
    /// them is published and at most one is the draft. Keys start at 3 after Sort.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class Template : SortableBaseProxyObject, ITemplate
    {
        [DataMember] [Key(3)] public Guid TemplateId { get; set; }
        [DataMember] [Key(4)] public Guid TemplateGroup_Id { get; set; }
        [DataMember] [Key(5)] public Guid MetaTemplateId { get; set; }
        [DataMember] [Key(6)] public Guid BaseTemplateId { get; set; }
        [DataMember] [Key(7)] public Guid? BranchedFrom { get; set; }
        [DataMember] [Key(8)] public bool IsDirectlyBranchedFrom { get; set; }
        [DataMember] [Key(9)] public string Configuration { get; set; }
        [DataMember] [Key(10)] public bool IsPublished { get; set; }
        [DataMember] [Key(11)] public string IsPublishedChangedBy { get; set; }
        [DataMember] [Key(12)] public DateTime? IsPublishedChangedOn { get; set; }
        [DataMember] [Key(13)] public bool IsDraft { get; set; }
        [DataMember] [Key(14)] public string IsDraftChangedBy { get; set; }
        [DataMember] [Key(15)] public DateTime? IsDraftChangedOn { get; set; }
        [DataMember] [Key(16)] public bool IsSubDocument { get; set; }
        [DataMember] [Key(17)] public DateTime? PublishStart { get; set; }
        [DataMember] [Key(18)] public DateTime? PublishEnd { get; set; }
        [DataMember] [Key(19)] public int? PublishPriority { get; set; }
        [DataMember] [Key(20)] public int TemplateState { get; set; }
        [DataMember] [Key(21)] public int WindowsClientVisibility { get; set; }
        [DataMember] [Key(22)] public DateTime? DocumentStaleDate { get; set; }
        [DataMember] [Key(23)] public string DocumentStaleInformation { get; set; }
        [DataMember] [Key(24)] public List<int> SupportedLanguages { get; set; } = new List<int>();
        [DataMember] [Key(25)] public List<TemplateLocalize> LocalizedText { get; set; } = new List<TemplateLocalize>();
        [DataMember] [Key(26)] public List<TemplatePermission> Permissions { get; set; } = new List<TemplatePermission>();
        [DataMember] [Key(27)] public List<TagItem> TagItems { get; set; } = new List<TagItem>();
        [DataMember] [Key(28)] public List<TemplateDocumentFunction> DocumentFunctions { get; set; } = new List<TemplateDocumentFunction>();
        [DataMember] [Key(29)] public DateTime CreatedOn { get; set; }
        [DataMember] [Key(30)] public string CreatedBy { get; set; }
        [DataMember] [Key(31)] public DateTime? ModifiedOn { get; set; }
        [DataMember] [Key(32)] public string ModifiedBy { get; set; }
        [DataMember] [Key(33)] public string Label { get; set; }
        [DataMember] [Key(34)] public string Information { get; set; }
        [DataMember] [Key(35)] public int WebClientVisibility { get; set; }
        [DataMember] [Key(36)] public int Version { get; set; }
        [DataMember] [Key(37)] public int Revision { get; set; }
        [DataMember] [Key(38)] public Guid? XlfId { get; set; }

        /// <summary>
        /// No other version of the template was branched from this one.
        /// </summary>
        [IgnoreDataMember]
        [IgnoreMember]
        public bool IsCurrent => !ServiceLocator.Current.GetInstance<Repository.IRepositoryProxy>().GetAllVersions(TemplateId).Any(x => x.BranchedFrom == Id);

        [IgnoreDataMember]
        [IgnoreMember]
        IEnumerable<IAttachedDocumentFunction> ITemplate.TemplateDocumentFunctions => DocumentFunctions;

        /// <summary>
        /// Relations are rows of their own table; the template carries none.
        /// </summary>
        [IgnoreDataMember]
        [IgnoreMember]
        IEnumerable<ITemplateRelation> ITemplate.TemplateRelations => Enumerable.Empty<ITemplateRelation>();

        [IgnoreDataMember]
        [IgnoreMember]
        IEnumerable<int> ITemplate.SupportedLanguages => SupportedLanguages;

        /// <summary>
        /// The name in the current UI culture, else the first localized name, else "".
        /// </summary>
        public string GetName()
        {
            return GetName(System.Globalization.CultureInfo.CurrentUICulture.LCID);
        }

        /// <summary>
        /// The name in the language, else the first localized name, else "".
        /// </summary>
        public string GetName(int lcid)
        {
            return (LocalizedText?.FirstOrDefault(x => x.Lcid == lcid) ?? LocalizedText?.FirstOrDefault())?.Name ?? string.Empty;
        }

        /// <summary>
        /// The name in the language, else in the default language, else as GetName(lcid).
        /// </summary>
        public string GetNameByLcid(int lcid, int defaultLcid)
        {
            return LocalizedText?.FirstOrDefault(x => x.Lcid == lcid)?.Name ?? GetName(defaultLcid);
        }

        /// <summary>
        /// The description in the current UI culture, else the first localized one, else "".
        /// </summary>
        public string GetDescription()
        {
            var lcid = System.Globalization.CultureInfo.CurrentUICulture.LCID;
            return (LocalizedText?.FirstOrDefault(x => x.Lcid == lcid) ?? LocalizedText?.FirstOrDefault())?.Description ?? string.Empty;
        }

        /// <summary>
        /// The description in the language, else the first localized one, else "".
        /// </summary>
        public string GetDescriptionByLcid(int lcid)
        {
            return (LocalizedText?.FirstOrDefault(x => x.Lcid == lcid) ?? LocalizedText?.FirstOrDefault())?.Description ?? string.Empty;
        }

        /// <summary>
        /// The name with the version label, e.g. "Letter (v2)"; the name alone without a label.
        /// </summary>
        public string GetFullName()
        {
            return string.IsNullOrWhiteSpace(Label) ? GetName() : $"{GetName()} ({Label})";
        }

        /// <summary>
        /// A new document from this template's published version; see the static overload.
        /// </summary>
        public ExecutionResult CreateDocument(int languageLcid, IntPtr owner, JalneTroConnect connect, JalneTro.Shared.DocumentFunction.Profile profile)
        {
            return CreateDocument(TemplateIds.Published(TemplateId), languageLcid, owner, connect, profile);
        }

        /// <summary>
        /// A new document from the published template, as a Connect request of the client: in the
        /// language, with the profile (else the default one), then the connect's commands run on
        /// it; without a connect the UI's default ones (the document is opened).
        /// </summary>
        public static ExecutionResult CreateDocument(TemplateIds templateId, int languageLcid, IntPtr owner, JalneTroConnect connect, JalneTro.Shared.DocumentFunction.Profile profile = null)
        {
            connect = connect ?? new JalneTroConnect { Commands = CommonCommands.UiDefaultCommands() };
            connect.Arguments.TemplateId = templateId.TemplateId;
            connect.Arguments.LanguageLcid = languageLcid;
            if (profile != null && profile.ProfileId != Guid.Empty)
            {
                connect.Arguments.ProfileId = profile.ProfileId.ToString();
            }

            var executer = new Connect.ClientSideConnectExecuter(ServiceLocator.Current.GetInstance<Repository.IRepositoryProxy>(), owner);
            var context = AsyncHelpers.RunSync(() => executer.HandleSingleConnectAsync(null, false, false, new Connect.ClientSideConnectCommander(),
                new JalneTroConnectAnalyser.ConnectAnalysis { Action = JalneTroConnectAnalyser.ConnectAnalysis.ConnectActions.CreateNewDocument, Connect = connect }));
            return context.DocumentCreationResult.MergeIfNotNull(context.ConnectCommandResult);
        }

        public DocumentEngine.Documents.IMetaTemplate GetMetaData()
        {
            return DocumentEngine.Documents.MetaTemplateDirectory.Instance.Get(MetaTemplateId);
        }

        /// <summary>
        /// The Configuration read by the meta template; null for meta templates without one.
        /// </summary>
        public DocumentEngine.Pipeline.TemplatePipeline.IMetaTemplateConfiguration GetMetaTemplateConfiguration()
        {
            return DocumentEngine.Helpers.TemplateHelper.GetMetaTemplateConfigurationForTemplate(MetaTemplateId, Configuration);
        }

        public void SetMetaTemplateConfiguration(DocumentEngine.Pipeline.TemplatePipeline.IMetaTemplateConfiguration configuration)
        {
            Configuration = GetMetaData().ConfigurationToString(configuration);
        }

        /// <summary>
        /// A modify permission given to the user or one of the user's groups.
        /// </summary>
        public bool CanUserModify(User user)
        {
            return user != null && Permissions != null && Permissions.Any(p => p.HasModifyPermission && p.Account != null && p.Account.AccountType != AccountTypeEnum.OrganisationUnit && user.IsMemberOf(p.Account.SID));
        }

        /// <summary>
        /// The template's blob of the type from the repository; null when it has none.
        /// </summary>
        public byte[] GetTemplateData(BlobTypeEnum blobType)
        {
            return ServiceLocator.Current.GetInstance<Repository.IRepositoryProxy>().GetTemplateDocument(this, blobType);
        }

        /// <summary>
        /// The organization units a permission names; with the units given, their descendants as
        /// well.
        /// </summary>
        public IEnumerable<Guid> GetAllOrganizationUnitsThatCanSee(ICollection<OrganizationUnit> organizationUnits)
        {
            var result = new HashSet<Guid>((Permissions ?? new List<TemplatePermission>()).Where(p => p.Account != null && p.Account.AccountType == AccountTypeEnum.OrganisationUnit).Select(p => p.Account.Id));
            if (organizationUnits != null)
            {
                var byId = organizationUnits.ToDictionary(x => x.Id);
                var pending = new Queue<Guid>(result);
                while (pending.Count > 0)
                {
                    if (byId.TryGetValue(pending.Dequeue(), out var unit) && unit.ChildIds != null)
                    {
                        foreach (var childId in unit.ChildIds.Where(result.Add))
                        {
                            pending.Enqueue(childId);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Published, and now within PublishStart..PublishEnd where these are set.
        /// </summary>
        public bool IsTimelyPublished()
        {
            var now = DateTime.Now;
            return IsPublished && (PublishStart == null || PublishStart <= now) && (PublishEnd == null || now <= PublishEnd);
        }

        /// <summary>
        /// True when the template is released, the user has a using permission and the profile's
        /// organization unit may see it.
        /// </summary>
        public bool IsReleasedAndPermissionsAreSet(Profile profile, User user)
        {
            return TemplateState == (int)Shared.Enum.TemplateState.Released && UserHasUsingPermission(user) && IsVisibleForOrganizationUnit(profile);
        }

        /// <summary>
        /// A using permission given to the user or one of the user's groups.
        /// </summary>
        public bool UserHasUsingPermission(User user)
        {
            return user != null && Permissions != null && Permissions.Any(p => p.HasUsingPermission && p.Account != null && p.Account.AccountType != AccountTypeEnum.OrganisationUnit && user.IsMemberOf(p.Account.SID));
        }

        /// <summary>
        /// Visible for every organization unit when no permission names one; otherwise only for
        /// the named ones.
        /// </summary>
        public bool IsVisibleForOrganizationUnit(Profile profile)
        {
            var organizationUnitPermissions = (Permissions ?? new List<TemplatePermission>()).Where(p => p.Account != null && p.Account.AccountType == AccountTypeEnum.OrganisationUnit).ToList();
            return organizationUnitPermissions.Count == 0 || (profile?.OrganizationUnitId != null && organizationUnitPermissions.Any(p => p.Account.Id == profile.OrganizationUnitId.Value));
        }
    }

    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class TemplateLocalize
    {
        [DataMember] [Key(0)] public int Lcid { get; set; }
        [DataMember] [Key(1)] public string Name { get; set; }
        [DataMember] [Key(2)] public string Description { get; set; }
    }

    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class TemplatePermission
    {
        [DataMember] [Key(0)] public SecurityAccount Account { get; set; }
        [DataMember] [Key(1)] public bool HasModifyPermission { get; set; }
        [DataMember] [Key(2)] public bool HasUsingPermission { get; set; }
    }

    /// <summary>
    /// A document function attached to one template version.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class TemplateDocumentFunction : IAttachedDocumentFunction
    {
        [DataMember] [Key(0)] public Guid Id { get; set; }
        [DataMember] [Key(1)] public Guid TemplateId { get; set; }
        [DataMember] [Key(2)] public Guid DocumentFunctionId { get; set; }
        [DataMember] [Key(3)] public string Configuration { get; set; }
        [DataMember] [Key(4)] public int Sort { get; set; }
        [DataMember] [Key(5)] public bool? IsActive { get; set; }
    }

    /// <summary>
    /// One blob of a template version, one per BlobTypeEnum.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class TemplateDocument : BaseProxyObject
    {
        [DataMember] [Key(2)] public Guid TemplateId { get; set; }
        [DataMember] [Key(3)] public BlobTypeEnum Type { get; set; }
        [DataMember] [Key(4)] public string ContentType { get; set; }
        [DataMember] [Key(5)] public string Encoding { get; set; }
        [DataMember] [Key(6)] public BlobReference Document { get; set; } = new BlobReference();
    }

    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class TemplateGroup : SortableBaseProxyObject
    {
        [DataMember] [Key(3)] public List<TemplateLocalize> LocalizedText { get; set; } = new List<TemplateLocalize>();

        /// <summary>
        /// The group that lists the user's favourite templates.
        /// </summary>
        [DataMember] [Key(4)] public bool IsFavouritesGroup { get; set; }

        /// <summary>
        /// The group that lists the templates the user used last.
        /// </summary>
        [DataMember] [Key(5)] public bool IsRecentGroup { get; set; }

        /// <summary>
        /// The name in the current UI culture (see GetName); set, it becomes that language's name.
        /// </summary>
        [IgnoreDataMember]
        [IgnoreMember]
        public string Name
        {
            get { return GetName(); }
            set { Names = new Dictionary<int, string> { [System.Globalization.CultureInfo.CurrentUICulture.LCID] = value }; }
        }

        /// <summary>
        /// The names by LCID; set, each language's name is replaced or added, the others stay.
        /// </summary>
        [IgnoreDataMember]
        [IgnoreMember]
        public Dictionary<int, string> Names
        {
            get { return LocalizedText.ToDictionary(x => x.Lcid, x => x.Name); }
            set
            {
                foreach (var name in value)
                {
                    var text = LocalizedText.FirstOrDefault(x => x.Lcid == name.Key);
                    if (text == null)
                    {
                        LocalizedText.Add(text = new TemplateLocalize { Lcid = name.Key });
                    }
                    text.Name = name.Value;
                }
            }
        }

        /// <summary>
        /// The name in the current UI culture, else the first localized name, else "".
        /// </summary>
        public string GetName()
        {
            var lcid = System.Globalization.CultureInfo.CurrentUICulture.LCID;
            return (LocalizedText?.FirstOrDefault(x => x.Lcid == lcid) ?? LocalizedText?.FirstOrDefault())?.Name ?? string.Empty;
        }

        /// <summary>
        /// The current user may edit the templates of the group (template or campaign admin).
        /// </summary>
        public bool IsTemplateAuthorized()
        {
            return ServiceLocator.Current.GetInstance<Repository.IRepositoryProxy>().CurrentUser?.CanAdministrateTemplates(true) == true;
        }
    }

    /// <summary>
    /// Links the template version TemplateId to the template TargetTemplateId.
    /// </summary>
    [DataContract]
    [MessagePackObject]
    [Serializable]
    public class TemplateRelation : SortableBaseProxyObject, ITemplateRelation
    {
        [DataMember] [Key(3)] public Guid TemplateId { get; set; }
        [DataMember] [Key(4)] public Guid TargetTemplateId { get; set; }
        [DataMember] [Key(5)] public string Condition { get; set; }
        [DataMember] [Key(6)] public string ConditionType { get; set; }
        [DataMember] [Key(7)] public string RelationType { get; set; }
        [DataMember] [Key(8)] public bool IsActive { get; set; }
    }

    /// <summary>
    /// A template with the outcome of every visibility rule of the template filter.
    /// </summary>
    public class FilteredTemplate
    {
        public Template Template { get; set; }
        public bool MetaTemplateIsVisibleForUsers { get; set; }
        public bool TemplateIsNoSubTemplate { get; set; }
        public bool AvailableInCurrentDocumentLanguage { get; set; }
        public bool VisibleAccordingToWindowsClientVisiblilty { get; set; }
        public bool TemplateStateIsReleased { get; set; }
        public bool VisibleForCurrentProfileOrganizationUnit { get; set; }
        public bool UserHasUsingPermissions { get; set; }

        public bool VisibleInUserMode => MetaTemplateIsVisibleForUsers && TemplateIsNoSubTemplate && AvailableInCurrentDocumentLanguage && VisibleAccordingToWindowsClientVisiblilty && TemplateStateIsReleased && VisibleForCurrentProfileOrganizationUnit && UserHasUsingPermissions;
    }

    /// <summary>
    /// What a template filter ran with.
    /// </summary>
    public class TemplateFilterInformation
    {
        public Profile CurrentProfile { get; set; }
        public int CurrentDocumentLanguage { get; set; }
    }
}
