/*
 * Drives the settings area of the navigator. ShowSettingViewCommand builds a settings menu group,
 * adds the authorization group for eligible users, and navigates the navigator region to that
 * menu. Expanding any group runs IsExpandedChanged, which refills this controller's panel,
 * collapses and unselects the other groups through their controllers, and selects the expanded
 * group. Selecting a panel entry binds the ribbon and sends the main content region to the entry's
 * Uri. The menu list, panel and group are fields shared by these handlers and are replaced on
 * every run of the show command.
 */
using Microsoft.Practices.Prism.Regions;
using JalneTro.Core;
using JalneTro.Core.Classes;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Core.Security;
using JalneTro.Organization.Controller;
using JalneTro.Setting.ViewModels;
using JalneTro.Setting.Views;
using JalneTro.Shell;
using JalneTro.Shell.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using JalneTro.Ribbon;

namespace JalneTro.Setting.Controller
{
    [Export]
    public class SettingController : ControllerBase, ISelectableController
    {
        #region Imports

        /// <summary>
        /// MEF fills these imports only after the importing constructor returns, which is why the
        /// constructor does not touch them and only the handlers use them.
        /// </summary>
        [Import]
        IRegionManager regionManager;

        [Import]
        NavigationManager navigationManager;

        [Import]
        IRepositoryProxy repository;

        #endregion

        private readonly AuthorizationController authorizationController;
        private NavigationExpanderItem settingsMenuGroup;
        private MenuListViewPanel navigatorPanel;
        private List<NavigationExpanderItem> settingsMenu;

        [ImportingConstructor]
        public SettingController(SettingRibbonTabViewModel ribbonTab, AuthorizationController authorizationController)
            : base(ribbonTab)
        {
            this.authorizationController = authorizationController;

            #region prepare ribbon

            ribbonFieldDefinitionGroupBox.Visibility = System.Windows.Visibility.Visible;
            ribbonFieldDefinitionGroupBox.IsEnabled = false;

            ribbonEditCustomizableFieldsGroupBox.Visibility = System.Windows.Visibility.Visible;
            ribbonEditCustomizableFieldsGroupBox.IsEnabled = false;

            ribbonGlobalSecurityGroupBox.Visibility = System.Windows.Visibility.Collapsed;
            #endregion

            ShowSettingViewCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand(OnShowExecuted);
        }

        public Microsoft.Practices.Prism.Commands.DelegateCommand ShowSettingViewCommand { get; private set; }

        private void OnShowExecuted()
        {
            var user = repository.CurrentUser;

            navigatorPanel = new MenuListViewPanel { DataContext = this };
            navigatorPanel.PreviewSelection += navigationManager.PreviewSelection;
            navigatorPanel.ItemSelected += navigatorPanel_ItemSelected;

            // IsControlExpanded is set in this initializer before IsExpandedChanged is subscribed
            // on the following statement, so this first expansion does not run ExpandMenu.
            settingsMenuGroup = new NavigationExpanderItem()
            {
                Header = JalneTro.Core.Resources.NavigationItemSetting,
                IsControlExpanded = true,
                Panel = navigatorPanel,
                Controller = this
            };
            settingsMenuGroup.PropertyChanged += IsExpandedChanged;

            settingsMenu = new List<NavigationExpanderItem> { settingsMenuGroup };

            // The authorization group joins the menu only for a system administrator on a
            // connection that is not read-only. Otherwise the menu holds just the settings group.
            if (user.IsSysAdmin() && !ConnectivityManager.IsReadonly)
            {
                var settingsSecurityGroup = authorizationController.GetAuthorizationMenuGroup();
                settingsSecurityGroup.PropertyChanged += IsExpandedChanged;
                settingsMenu.Add(settingsSecurityGroup);
            }

            NavigationItem settingItemViewModel = new NavigationItem
            {
                Name = JalneTro.Core.Resources.NavigationItemSetting,
                Navigate = () =>
                {
                    // open view
                    NavigationUri<NavigatorMenu, List<NavigationExpanderItem>> uriNavigatorMenu = new NavigationUri<NavigatorMenu, List<NavigationExpanderItem>>(settingsMenu);
                    regionManager.RequestNavigate("NavigatorRegion", uriNavigatorMenu);

                    settingsMenuGroup.IsControlExpanded = true;
                }
            };
            // Navigate runs immediately, so the menu view is requested as soon as the command
            // executes.
            settingItemViewModel.Navigate();
        }

        private void navigatorPanel_ItemSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            BindRibbon();

            // The panel passes the target Uri as sender, and any other sender type fails this
            // cast. BindRibbon runs before the navigation request.
            Uri uri = (Uri)sender;
            regionManager.RequestNavigate("MainContentRegion", uri);
        }

        private void IsExpandedChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsControlExpanded changes count, and only when the group became expanded.
            // Collapse notifications, including any raised when this handler collapses the other
            // groups, return early.
            if (e.PropertyName != "IsControlExpanded")
                return;

            NavigationExpanderItem item = (NavigationExpanderItem)sender;
            if (!item.IsControlExpanded)
                return;

            ExpandMenu();

            // With both groups, expanding the authorization group first fills this panel, then
            // collapses the settings group and calls this controller's Unselect, which clears the
            // panel again. Expanding the settings group instead keeps the panel filled and selects
            // its first item.
            settingsMenu.FindAll(i => i != item).ForEach(i =>
            {
                if (i.IsControlExpanded)
                    i.IsControlExpanded = false;

                i.Controller.Unselect();
            });

            item.Controller.SetSelectedStatus();
        }

        /// <summary>
        /// Rebuilds the panel from scratch. Both entries require CanAdministrateTemplates(false),
        /// so a user without that right gets an empty panel.
        /// </summary>
        private void ExpandMenu()
        {
            navigatorPanel.ClearItems();

            var user = repository.CurrentUser;

            // add add-ins item
            NavigationItem item = new NavigationItem()
            {
                Name = JalneTro.Core.Resources.NavigationItemAddIns
            };
            if (user.CanAdministrateTemplates(false))
            {
                navigatorPanel.AddListBoxViewItem(JalneTro.Core.Resources.NavigationItemAddIns, new NavigationUri<DocumentFunctionsView, NavigationItem>(item));
            }


            // add TAG item
            if (user.CanAdministrateTemplates(false))
            {
                navigatorPanel.AddListBoxViewItem(JalneTro.Core.Resources.NavigationItemTags, new NavigationUri<TagAdministrationView, object>(null));
            }
        }


        /// <summary>
        /// Clears the navigator panel and unselects all items
        /// </summary>
        public void Unselect()
        {
            // Called by IsExpandedChanged when another group expands. It relies on navigatorPanel,
            // which is null until the show command has run.
            navigatorPanel.ClearItems();
            navigatorPanel.Unselect();
        }


        /// <summary>
        /// Selects the first item of the navigator panel
        /// </summary>
        public void SetSelectedStatus()
        {
            // Called by IsExpandedChanged on the expanded group's controller. The ribbon is bound
            // before the first item is selected.
            BindRibbon();
            navigatorPanel.SelectFirstItem();
        }
    }
}
