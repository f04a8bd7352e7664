using System;
using System.Linq;
using JalneTro.Core.Repository;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace JalneTro.Themes.ViewModel
{
    /// <summary>
    /// The Themes configuration being edited and the organization unit tree its themes are
    /// assigned to.
    /// </summary>
    public class ConfigurationViewModel : NotificationObject
    {
        public ConfigurationViewModel(ThemeConfiguration configuration, string baseConfiguration)
        {
            Configuration = configuration;
            foreach (var themes in configuration.Themes)
            {
                themes.DefaultColorModeChanged += DefaultColorModeChanged;
            }

            // The root stands for all units; its id Guid.Empty is the global default.
            OrganizationUnitsRoot = new CheckBoxTreeViewItem { Id = Guid.Empty, Name = "*" };
            var units = ServiceLocator.Current.GetInstance<IRepositoryProxy>().GetAllOrganizationUnits();
            AddChildren(OrganizationUnitsRoot, units.Where(u => u.ParentId == null || u.ParentId == Guid.Empty).ToList(), units);
        }

        public ThemeConfiguration Configuration { get; }

        /// <summary>
        /// Raises a change of itself whenever a unit in the tree is checked or unchecked.
        /// </summary>
        public CheckBoxTreeViewItem OrganizationUnitsRoot { get; }

        /// <summary>
        /// The theme whose organization units the tree edits.
        /// </summary>
        public Theme EditingOUsOnTheme { get; set; }

        /// <summary>
        /// Only one colour mode is the default: the others lose the flag.
        /// </summary>
        public void DefaultColorModeChanged(object sender, EventArgs e)
        {
            foreach (var themes in Configuration.Themes.Where(t => t != sender))
            {
                themes.IsDefault = false;
            }
        }

        private void AddChildren(CheckBoxTreeViewItem parent, System.Collections.Generic.IEnumerable<Core.JalneTroService.OrganizationUnit> children, System.Collections.Generic.ICollection<Core.JalneTroService.OrganizationUnit> units)
        {
            parent.PropertyChanged += (sender, e) => RaisePropertyChanged(nameof(OrganizationUnitsRoot));
            foreach (var unit in children)
            {
                var item = new CheckBoxTreeViewItem { Id = unit.Id, Name = unit.Title };
                parent.OrganizationUnits.Add(item);
                AddChildren(item, units.Where(u => u.ParentId == unit.Id), units);
            }
        }
    }
}
