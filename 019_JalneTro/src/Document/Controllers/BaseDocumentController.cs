namespace JalneTro.Document.Controllers
{
    using Controls;
    using Core.Repository;
    using JalneTro.Ribbon;
    using Ribbon.Interface;
    using ViewModels;

    /// <summary>
    /// The base controller for the document application.
    /// </summary>
    public class BaseDocumentController : BaseModel
    {
        #region Fields

        /// <summary>
        /// The Document Ribbon Tab.
        /// </summary>
        protected readonly DocumentRibbonTabViewModel RibbonTab;

        /// <summary>
        /// The Document Repository.
        /// </summary>
        protected readonly IRepositoryProxy Repository;

        /// <summary>
        /// View Ribbon GroupBox.
        /// </summary>
        protected readonly RibbonViewGroupBox RibbonViewGroupBox;

        /// <summary>
        /// Templates Ribbon GroupBox.
        /// </summary>
        public readonly RibbonTemplatesGroupBox RibbonTemplatesGroupBox = new RibbonTemplatesGroupBox();

        /// <summary>
        /// Administration Ribbon GroupBox
        /// </summary>
        public readonly RibbonAdministrationGroupBox RibbonAdministrationGroupBox = new RibbonAdministrationGroupBox();
        #endregion Fields

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDocumentController"/> class.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <param name="ribbonTab">The document ribbon tab</param>
        public BaseDocumentController(IRepositoryProxy repository, DocumentRibbonTabViewModel ribbonTab)
        {
            // Only the view group box needs the repository, so it is created here. The templates
            // and administration group boxes are created in their field initializers.
            RibbonTab = ribbonTab;
            Repository = repository;
            RibbonViewGroupBox = new RibbonViewGroupBox(repository);
        }
        #endregion Ctor

        /// <summary>
        /// Binds the ribbon.
        /// </summary>
        protected void BindRibbon()
        {
            // The view models are registered with the tab's adapter by interface type. This method
            // is not called by the constructor, so a derived controller must call it once all
            // three group boxes are ready, or the ribbon groups stay unbound.
            RibbonTab.Adapter.SetGroupBoxViewModel<ITemplatesGroupBox>(RibbonTemplatesGroupBox);

            RibbonTab.Adapter.SetGroupBoxViewModel<IViewGroupBox>(RibbonViewGroupBox);

            RibbonTab.Adapter.SetGroupBoxViewModel<IAdministrationGroupBox>(RibbonAdministrationGroupBox);
        }
    }
}
