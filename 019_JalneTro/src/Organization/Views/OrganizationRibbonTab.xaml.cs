/*
 * Code-behind for the organization ribbon tab, whose view model and controller are supplied by MEF
 * imports. When the tab is selected, it looks at the first active view in the main content region.
 * It runs the controller's show-organization command if that view is the template list or the
 * document functions view, or if the tab control's selected item is not this tab.
 */
using Fluent;
using Microsoft.Practices.Prism.Regions;
using JalneTro.Core;
using JalneTro.Organization.Controller;
using JalneTro.Organization.ViewModels;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace JalneTro.Organization.Views
{
    [ViewExport(RegionName = "RibbonRegion")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ViewSortHint("3")]
    public partial class OrganizationRibbonTab
    {
        [Import]
        private IRegionManager regionManager;

        public OrganizationRibbonTab()
        {
            InitializeComponent();
        }

        [Import]
        public OrganizationRibbonTabViewModel ViewModel
        {
            get { return DataContext as OrganizationRibbonTabViewModel; }
            set { DataContext = value; }
        }

        [Import]
        private OrganizationController Controller { get; set; }

        protected override void OnSelected(System.Windows.RoutedEventArgs e)
        {
            base.OnSelected(e);

            var oovView = regionManager.Regions["MainContentRegion"].ActiveViews.FirstOrDefault();
            var showOov = false;

            if (oovView != null)
            {
                showOov = oovView is Document.Views.TemplateListView ||
                          oovView is Setting.Views.DocumentFunctionsView;
            }

            // Parent is cast directly to RibbonTabControl, so this tab must be hosted in one or
            // the cast throws.
            if (showOov || !(((RibbonTabControl)Parent).SelectedItem is OrganizationRibbonTab))
            {
                Controller.ShowOrganizationViewCommand.Execute();
            }
        }
    }
}
