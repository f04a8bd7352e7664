using Microsoft.Practices.Prism.Commands;
using System.Collections.Generic;
using System.Windows;

namespace JalneTro.Ribbon.Interface
{
    public interface IViewGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the template details button.
        /// </summary>
        IRibbonButton TemplateDetailsButton { get; set; }

        /// <summary>
        /// Text bound to the search box; SearchCommand runs the search with it.
        /// </summary>
        string SearchText { get; set; }
        DelegateCommand SearchCommand { get; set; }

        /// <summary>
        /// Gets or sets the selected profile.
        /// </summary>
        ProfileItem SelectedProfile { get; set; }
        /// <summary>
        /// Executed with the profile picked from Profiles.
        /// </summary>
        DelegateCommand<ProfileItem> ProfileSelectionCommand { get; set; }
        ICollection<ProfileItem> Profiles { get; set; }

        /// <summary>
        /// Controls the view menu entry independently of the group box's own Visibility.
        /// </summary>
        Visibility RibbonMenuItemVisibility { get; set; }
    }
}
