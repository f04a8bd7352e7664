/*
 * Holds bindable state for publishing: a label, an information text, a flag for also publishing
 * based-on templates that are still in draft, and the list of based-on templates that are in draft
 * but not published.
 */
namespace JalneTro.UI.Components.TemplateEditor.ViewModel
{
    using System;
    using System.Collections.Generic;
    using JalneTro.UI.Components.Infrastructure;


    public class PublishingWindowViewModel : BaseViewModel
    {
        private string label;
        private string information;
        private bool doPublishedBasedOnDraftTemplates;

        public List<BasedOnTemplate> BasedOnTemplatesInDraftNotPublished { get; set; }

        public bool HasAnyBasedOnTemplatesInDraft
        {
            get
            {
                // The result is false when the list is null or has fewer than two entries, so one
                // entry gives false while two or more give true. No change notification is raised
                // when the list is replaced.
                if (this.BasedOnTemplatesInDraftNotPublished == null)
                {
                    return false;
                }

                if (this.BasedOnTemplatesInDraftNotPublished.Count < 2)
                {
                    return false;
                }

                return true;
            }
        }

        public PublishingWindowViewModel()
        {
            // Both text properties start empty rather than null, and the flag starts false.
            this.Label = string.Empty;
            this.Information = string.Empty;
            this.DoPublishedBasedOnDraftTemplates = false;
        }

        public bool DoPublishedBasedOnDraftTemplates
        {
            get => this.doPublishedBasedOnDraftTemplates;
            set
            {
                this.RaisePropertyChanged(ref this.doPublishedBasedOnDraftTemplates, value);
            }
        }

        public string Label
        {
            get => this.label;
            set
            {
                this.RaisePropertyChanged(ref this.label, value);
            }
        }

        public string Information
        {
            get => this.information;
            set
            {
                this.RaisePropertyChanged(ref this.information, value);
            }
        }

        /// <summary>
        /// Pairs a template's display name with its internal id, for use in the list above.
        /// </summary>
        public class BasedOnTemplate
        {
            public string Name { get; set; }

            public Guid InternalId { get; set; }
        }
    }
}
