/*
 * Flat, change-notifying copy of a template's fields for the editor's views. MapFrom builds a new
 * instance using the directory it is given. UpdateFrom overwrites an existing instance in place
 * and reads the meta template name from MetaTemplateDirectory.Instance. Both derive the same
 * values, including a ChangeInfo whose LastModified falls back to CreatedOn. Every property except
 * TemplateGroup_Id is set through RaisePropertyChanged, so updating an instance that is already
 * bound notifies each property.
 */
using System;
using JalneTro.Core.JalneTroService;
using JalneTro.DocumentEngine.Documents;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    public class SimpleTemplateViewModel : ChangeViewModel
    {
        private string name;
        private string description;
        private string fullName;
        private string information;
        private string label;
        private string metaTemplate;
        private Guid id;
        private Guid metaTemplateId;
        private Guid? branchedFrom;
        private Guid templateId;
        private ChangeInfo changeInfo;
        private bool isPublished;
        private DateTime? isPublishedChangedOn;
        private string isPublishedChangedBy;
        private bool isDraft;
        private DateTime? isDraftChangedOn;
        private string isDraftChangedBy;
        private bool isSubDocument;
        private bool currentVersion;

        public string FullName
        {
            get => fullName;
            set => RaisePropertyChanged(ref fullName, value);
        }

        public string Name
        {
            get => name;
            set => RaisePropertyChanged(ref name, value);
        }

        public string Description
        {
            get => description;
            set => RaisePropertyChanged(ref description, value);
        }

        public string Label
        {
            get => label;
            set => RaisePropertyChanged(ref label, value);
        }

        public string Information
        {
            get => information;
            set => RaisePropertyChanged(ref information, value);
        }

        public string MetaTemplate
        {
            get => metaTemplate;
            set => RaisePropertyChanged(ref metaTemplate, value);
        }

        public Guid Id
        {
            get => id;
            set => RaisePropertyChanged(ref id, value);
        }

        public Guid MetaTemplateId
        {
            get => metaTemplateId;
            set => RaisePropertyChanged(ref metaTemplateId, value);
        }

        public Guid? BranchedFrom
        {
            get => branchedFrom;
            set => RaisePropertyChanged(ref branchedFrom, value);
        }

        public Guid TemplateId
        {
            get => templateId;
            set => RaisePropertyChanged(ref templateId, value);
        }

        public ChangeInfo ChangeInfo
        {
            get => changeInfo;
            set=> RaisePropertyChanged(ref changeInfo, value);
        }

        public bool IsPublished
        {
            get => isPublished;
            set => RaisePropertyChanged(ref isPublished, value);
        }

        public DateTime? IsPublishedChangedOn
        {
            get => isPublishedChangedOn;
            set => RaisePropertyChanged(ref isPublishedChangedOn, value);
        }

        public string IsPublishedChangedBy
        {
            get => isPublishedChangedBy;
            set => RaisePropertyChanged(ref isPublishedChangedBy, value);
        }

        public bool IsDraft
        {
            get => isDraft;
            set => RaisePropertyChanged(ref isDraft, value);
        }

        public DateTime? IsDraftChangedOn
        {
            get => isDraftChangedOn;
            set => RaisePropertyChanged(ref isDraftChangedOn, value);
        }

        public string IsDraftChangedBy
        {
            get => isDraftChangedBy;
            set => RaisePropertyChanged(ref isDraftChangedBy, value);
        }

        public bool IsSubDocument
        {
            get => isSubDocument;
            set => RaisePropertyChanged(ref isSubDocument, value);
        }

        /// <summary>
        /// No other version was branched from this one.
        /// </summary>
        public bool CurrentVersion
        {
            get => currentVersion;
            set => RaisePropertyChanged(ref currentVersion, value);
        }

        /// <summary>
        /// A plain auto-property, so changes made by UpdateFrom do not raise a notification for it.
        /// </summary>
        public Guid TemplateGroup_Id { get; set; }

        /// <summary>
        /// The meta template for template.MetaTemplateId must exist in the given directory, since
        /// the result of Get is dereferenced for its Name.
        /// </summary>
        public static SimpleTemplateViewModel MapFrom(Template template, MetaTemplateDirectory metaTemplateDirectory)
        {
            // The object initializer assigns through the notifying setters, in the order written.
            return new SimpleTemplateViewModel
            {
                Id = template.Id,
                MetaTemplateId = template.MetaTemplateId,

                Name = template.GetName(),
                Description = template.GetDescription(),
                FullName = template.GetFullName(),
                Information = template.Information,
                Label = template.Label,
                MetaTemplate = metaTemplateDirectory.Get(template.MetaTemplateId).Name,
                BranchedFrom = template.BranchedFrom,
                TemplateId = template.TemplateId,
                IsPublished = template.IsPublished,
                IsPublishedChangedOn = template.IsPublishedChangedOn,
                IsPublishedChangedBy = template.IsPublishedChangedBy,
                IsDraft = template.IsDraft,
                IsDraftChangedOn = template.IsDraftChangedOn,
                IsDraftChangedBy = template.IsDraftChangedBy,
                IsSubDocument = template.IsSubDocument,
                CurrentVersion = template.IsCurrent,
                TemplateGroup_Id = template.TemplateGroup_Id,
                ChangeInfo = new ChangeInfo
                {
                    Created = template.CreatedOn,
                    CreatedBy = template.CreatedBy,
                    LastModified = template.ModifiedOn ?? template.CreatedOn,
                    LastModifiedBy = template.ModifiedBy
                }
            };
        }

        /// <summary>
        /// Keeps the same instance so that existing bindings and subscribers, such as a
        /// sub-template view forwarding PropertyChanged, see the new values.
        /// </summary>
        public void UpdateFrom(Template template)
        {
            Id = template.Id;
            MetaTemplateId = template.MetaTemplateId;

            Name = template.GetName();
            Description = template.GetDescription();
            FullName = template.GetFullName();
            Information = template.Information;
            Label = template.Label;
            // Uses the shared directory instance instead of a parameter, unlike MapFrom.
            MetaTemplate = MetaTemplateDirectory.Instance.Get(template.MetaTemplateId).Name;
            BranchedFrom = template.BranchedFrom;
            TemplateId = template.TemplateId;
            IsPublished = template.IsPublished;
            IsPublishedChangedOn = template.IsPublishedChangedOn;
            IsPublishedChangedBy = template.IsPublishedChangedBy;
            IsDraft = template.IsDraft;
            IsDraftChangedOn = template.IsDraftChangedOn;
            IsDraftChangedBy = template.IsDraftChangedBy;
            IsSubDocument = template.IsSubDocument;
            // IsCurrent on the template fills the CurrentVersion flag.
            CurrentVersion = template.IsCurrent;
            TemplateGroup_Id = template.TemplateGroup_Id;
            // A new ChangeInfo is assigned on each call instead of changing the old one. When
            // ModifiedOn is null, LastModified takes CreatedOn; for example, a template never
            // modified shows its creation time as last modified.
            ChangeInfo = new ChangeInfo
            {
                Created = template.CreatedOn,
                CreatedBy = template.CreatedBy,
                LastModified = template.ModifiedOn ?? template.CreatedOn,
                LastModifiedBy = template.ModifiedBy
            };
        }
    }
}
