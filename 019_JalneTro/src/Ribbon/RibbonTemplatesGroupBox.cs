/*
 * Builds the ribbon group for document templates with four buttons: new document, add to
 * favorites, delete from favorites and desktop shortcut. Each button is enabled and has no command
 * attached. Each takes its name from the resources, and its tooltip comes from the same resource
 * as the name. The constructor sets no Header. RaiseCanExecuteChanged asks each button's command
 * to requery CanExecute once commands have been assigned.
 */
using JalneTro.Core;
using JalneTro.Ribbon.Interface;

namespace JalneTro.Ribbon
{
    public class RibbonTemplatesGroupBox
        : RibbonGroupBox,
          ITemplatesGroupBox
    {
        public RibbonTemplatesGroupBox()
        {
            this.NewDocumentButton = new RibbonButtonControl
                                  {
                                      IsEnabled = true,
                                      Name = Resources.RibbonButtonTitleNewDocument,
                                      Tooltip = Resources.RibbonButtonTitleNewDocument
                                  };

            this.AddToFavoritesButton = new RibbonButtonControl
                                        {
                                            IsEnabled = true,
                                            Name = Resources.RibbonButtonTitleAddToFavorites,
                                            Tooltip = Resources.RibbonButtonTitleAddToFavorites
                                        };

            this.DeleteFromFavoritesButton = new RibbonButtonControl
                                             {
                                                 IsEnabled = true,
                                                 Name = Resources.RibbonButtonTitleDeleteAsFavoritesButton,
                                                 Tooltip = Resources.RibbonButtonTitleDeleteAsFavoritesButton
                                             };

            this.DesktopShortcutButton = new RibbonButtonControl
                                         {
                                             IsEnabled = true,
                                             Name = Resources.RibbonButtonTitleDesktopShortcutButton,
                                             Tooltip = Resources.RibbonButtonTitleDesktopShortcutButton
                                         };
        }

        /// <summary>
        /// These properties have public setters, so another button can replace any of them. The
        /// group keeps no other reference to the buttons built in the constructor.
        /// </summary>
        public IRibbonButton NewDocumentButton { get; set; }
        public IRibbonButton AddToFavoritesButton { get; set; }
        public IRibbonButton DeleteFromFavoritesButton { get; set; }
        public IRibbonButton DesktopShortcutButton { get; set; }

        /// <summary>
        /// Goes through the four buttons in declaration order. Commands that are still null are
        /// skipped, but a button property set to null throws instead.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.NewDocumentButton.Command?.RaiseCanExecuteChanged();
            this.AddToFavoritesButton.Command?.RaiseCanExecuteChanged();
            this.DeleteFromFavoritesButton.Command?.RaiseCanExecuteChanged();
            this.DesktopShortcutButton.Command?.RaiseCanExecuteChanged();
        }
    }
}
