using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Shared.Document.Pipeline;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Events;

namespace JalneTro.UI.Components.TemplateEditor
{
    /// <summary>
    /// What the editor's version commands do in the repository: publish a version, make it the
    /// draft, branch a new version. Each change is announced with a TemplateUpdateEvent, so the open
    /// editors reload.
    /// </summary>
    public class TemplateVersions
    {
        private readonly IRepositoryProxy _repository;
        private readonly IEventAggregator _eventAggregator;

        public TemplateVersions(IRepositoryProxy repository, IEventAggregator eventAggregator)
        {
            _repository = repository;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// The unpublished drafts of the base template and of the related sub templates.
        /// </summary>
        public List<Template> GetDraftsNotPublished(Template template)
        {
            return _repository.GetAttachedTemplateRelations(template.Id)
                              .Select(r => r.TargetTemplateId)
                              .Append(template.BaseTemplateId)
                              .Where(id => id != Guid.Empty)
                              .Distinct()
                              .SelectMany(_repository.GetAllVersions)
                              .Where(t => t.IsDraft && !t.IsPublished)
                              .ToList();
        }

        /// <summary>
        /// Makes the version the published one of its template; the repository unpublishes the
        /// others when it saves it.
        /// </summary>
        public void Publish(Template template)
        {
            template.IsPublished = true;
            template.IsPublishedChangedBy = _repository.CurrentUser.LoginName;
            template.IsPublishedChangedOn = DateTime.UtcNow;
            Save(template);
        }

        /// <summary>
        /// Makes the version the draft of its template; the repository clears the other drafts.
        /// </summary>
        public void MarkAsDraft(Template template)
        {
            template.IsDraft = true;
            template.IsDraftChangedBy = _repository.CurrentUser.LoginName;
            template.IsDraftChangedOn = DateTime.UtcNow;
            Save(template);
        }

        /// <summary>
        /// A copy of the version becomes another, unpublished version of the same template,
        /// branched from it.
        /// </summary>
        public Template Branch(Template template, string label, string information, bool isDraft)
        {
            var branch = _repository.GetTemplate(TemplateIds.Internal(_repository.BranchTemplateInternal(template.Id)), CreationMode.Specific);
            branch.TemplateId = template.TemplateId;
            branch.IsPublished = false;
            branch.IsDirectlyBranchedFrom = true;
            branch.IsDraft = isDraft;
            branch.BranchedFrom = template.Id;
            branch.ModifiedBy = branch.CreatedBy = branch.IsPublishedChangedBy = _repository.CurrentUser.LoginName;
            branch.IsPublishedChangedOn = branch.ModifiedOn = branch.CreatedOn = DateTime.UtcNow;
            branch.Information = information;
            branch.Label = label;
            Save(branch);
            return branch;
        }

        private void Save(Template template)
        {
            _repository.Save(template);
            _eventAggregator.RaiseTemplateUpdate(template.Id, template.TemplateId, TemplateUpdateEventArgs.EventType.InsertedOrUpdated);
        }
    }
}
