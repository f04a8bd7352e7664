using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.Ribbon.Interface
{
    public interface ITemplatesGroupBox : IRibbonGroupBox
    {
        /// <summary>
        /// Gets or sets the new document button.
        /// </summary>
        IRibbonButton NewDocumentButton { get; set; }

        /// <summary>
        /// Gets or sets the favorites button.
        /// </summary>
        IRibbonButton AddToFavoritesButton { get; set; }

        /// <summary>
        /// Gets or sets the delete from favorite button.
        /// </summary>
        IRibbonButton DeleteFromFavoritesButton { get; set; }

        /// <summary>
        /// Gets or sets the desktop shortcut button.
        /// </summary>
        IRibbonButton DesktopShortcutButton { get; set; }
    }
}
