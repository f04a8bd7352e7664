namespace JalneTro.Core.Behaviour
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Microsoft.Practices.Prism.Regions;
    /// <summary>
    /// Populates a region with the views exported with metadata of the type <see cref="IViewRegionRegistration"/>
    /// </summary>
    [Export(typeof(AutoPopulateExportedViewsBehavior))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AutoPopulateExportedViewsBehavior : RegionBehavior, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Gets or sets the registered views.
        /// </summary>
        /// <value>
        /// The registered views.
        /// </value>
        [ImportMany(AllowRecomposition = true)]
        public Lazy<object, IViewRegionRegistration>[] RegisteredViews { get; set; }

        /// <summary>
        /// Called when [imports satisfied].
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Runs on import and again on recomposition. If the region is not attached yet,
            // OnAttach adds the views later.
            this.AddRegisteredViews();
        }

        /// <summary>
        /// When overridden in a derived class, starts monitoring the <see cref="P:Microsoft.Practices.Prism.Regions.RegionBehavior.Region"/>, and if necessary, modifies it.
        /// </summary>
        protected override void OnAttach()
        {
            this.AddRegisteredViews();
        }

        /// <summary>
        /// Adds the registered views - already existing views, which fit to the metadata
        /// </summary>
        private void AddRegisteredViews()
        {
            if (this.Region != null)
            {
                // Check all attached, registered regions and check, if the view should be added to given region
                foreach (var registeredView in this.RegisteredViews)
                {
                    // Region names are compared case-sensitively.
                    if (registeredView.Metadata.RegionName == this.Region.Name)
                    {
                        // should be added to the given region - check before, if it exitst already
                        var view = registeredView.Value;
                        // Lazy returns the same instance on every call, so this check keeps
                        // repeated runs from adding a view twice.
                        if (!this.Region.Views.Contains(view))
                        {
                            this.Region.Add(view);
                        }
                    }
                }
            }
        }
    }
}
