/*
 * Supplies the organization unit list and selection for an assignment dialog, and enables OK only
 * when a unit the current user can use is selected. The list is rebuilt from the repository on
 * every read of ListItems and filtered by the shareable flag, which is on by default. Changing the
 * flag raises a change notification for ListItems, so bindings read the list again and get it
 * refiltered. Changing the selection re-evaluates the OK command.
 */
using Microsoft.Practices.Prism.Commands;
using JalneTro.Core.DialogService;
using JalneTro.Core.Repository;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.Organization.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class OrganizationUnitAssignmentDialogViewModel : DialogServiceBase
    {
        private List<OrganizationViewModel> _listItems;
        private OrganizationViewModel selectedListItem;
        private bool showOnlyShareableOrganization = true;

        private readonly RepositoryProxy repository;

        [ImportingConstructor]
        public OrganizationUnitAssignmentDialogViewModel(RepositoryProxy repository)
        {
            this.repository = repository;
        }

        public List<OrganizationViewModel> ListItems
        {
            get
            {
                // Each read queries the repository and creates new wrappers, overwriting the
                // stored field. With the flag on, only units where CanCurrentUseThis is true are
                // kept; with it off, all units are kept.
                var organizationUnits = repository
                    .GetAllOrganizationUnits(true)
                    .Where(x => (showOnlyShareableOrganization && x.CanCurrentUseThis()) || !showOnlyShareableOrganization)
                    .ToArray();

                _listItems = organizationUnits
                    .Select(x => new OrganizationViewModel(x))
                    .ToList();

                return _listItems;
            }
            set
            {
                // The getter rebuilds the list on every read, so a value assigned here is never
                // returned; the assignment only raises the notification.
                _listItems = value;
                RaisePropertyChanged(() => ListItems);
            }
        }

        public OrganizationViewModel SelectedListItem
        {
            get => selectedListItem;
            set
            {
                // Whether OK is enabled depends on the selection through ArePropertiesValid, so
                // the command is re-queried after every change.
                selectedListItem = value;
                RaisePropertyChanged(() => SelectedListItem);
                ((DelegateCommandBase)OkCommand).RaiseCanExecuteChanged();
            }
        }

        public bool ShowOnlyShareableOrganization
        {
            get => showOnlyShareableOrganization;
            set
            {
                showOnlyShareableOrganization = value;
                RaisePropertyChanged(() => ShowOnlyShareableOrganization);
                RaisePropertyChanged(() => ListItems);
            }
        }

        protected override bool ArePropertiesValid()
        {
            // A selected unit the user cannot use, which can appear when the filter is off, keeps
            // OK disabled.
            return (SelectedListItem != null && SelectedListItem.UserCanUse);
        }
        /// <summary>
        /// Unlike the wrapper in the profile dialog, UserCanUse here has no administrator override
        /// and always asks the unit.
        /// </summary>
        public class OrganizationViewModel
        {
            private readonly JalneTro.Core.JalneTroService.OrganizationUnit _organizationUnit;

            public OrganizationViewModel(JalneTro.Core.JalneTroService.OrganizationUnit organizationUnit)
            {
                _organizationUnit = organizationUnit;
            }

            public Guid Id => _organizationUnit.Id;

            public string Path => _organizationUnit.Path;

            public bool UserCanUse => _organizationUnit.CanCurrentUseThis();

            public string SharedDescription => _organizationUnit.GetHumanReadableSharedDescription();
        }
    }
}
