/*
 * Builds the list of organization units offered in a dialog that assigns an organization to a
 * profile, and tracks the unit the user picks. The importing constructor registers the dialog view
 * with the dialog service and then turns the shareable filter on, and that setter calls Init, so
 * the list is loaded during construction. Init reads all organization units from the repository.
 * For users who cannot administrate organizations, it keeps only the units the current user can
 * use while the filter is on. Each remaining unit is wrapped in the nested view model, sorted by
 * path and published through Organizations with change notification.
 */
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.DialogService;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Organization.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.Organization.ViewModels
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class AssignOrganizationToProfileDialogViewModel : NotificationObject, IDialogViewModel
    {
        private bool showOnlyShareableOrganization;
        private OrganizationViewModel selectedOrganization;
        private List<OrganizationViewModel> organizations;

        private readonly IRepositoryProxy repository;

        public AssignOrganizationToProfileDialogViewModel()
        {
        }

        [ImportingConstructor]
        public AssignOrganizationToProfileDialogViewModel(IDialogService dialogService,
            IRepositoryProxy repository)
            : this()
        {
            this.repository = repository;
            dialogService.RegisterView<AssignOrganizationToProfileDialog, AssignOrganizationToProfileDialogViewModel>();
            // The field starts as false, so this assignment goes through the setter, which calls
            // Init and loads the list; writing the field directly would leave Organizations null.
            ShowOnlyShareableOrganization = true;
        }

        public void Init()
        {
            var organizationList = repository.GetAllOrganizationUnits(true).ToArray();
            // Administrators skip the filter and get every unit. The flag is also passed to each
            // wrapper, so UserCanUse reports true for all of their units.
            var isOrganizationAdmin = repository.CurrentUser.CanAdministrateOrganizations();

            if (!isOrganizationAdmin)
            {
                // The predicate keeps every unit when the filter is off and only units where
                // CanCurrentUseThis is true when it is on; for example, 5 units of which 2 are
                // usable yield 2 with the filter on.
                organizationList =
                    organizationList.Where(x =>
                        (ShowOnlyShareableOrganization && x.CanCurrentUseThis()) ||
                        !ShowOnlyShareableOrganization)
                    .ToArray();
            }

            Organizations = organizationList
                .Select(x => new OrganizationViewModel(x, isOrganizationAdmin))
                .OrderBy(x => x.Path)
                .ToList();
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        public List<OrganizationViewModel> Organizations
        {
            get => organizations;
            set
            {
                // Init always builds a new list, so this comparison never stops a reload from
                // notifying the view.
                if (Equals(value, organizations))
                {
                    return;
                }

                organizations = value;
                RaisePropertyChanged(() => Organizations);
            }
        }

        public OrganizationViewModel SelectedOrganization
        {
            get => selectedOrganization;
            set
            {
                if (Equals(value, selectedOrganization))
                {
                    return;
                }

                selectedOrganization = value;
                RaisePropertyChanged(() => SelectedOrganization);
            }
        }

        public bool ShowOnlyShareableOrganization
        {
            get => showOnlyShareableOrganization;
            set
            {
                // Assigning the value the property already holds returns here, so Init and the
                // repository query run only when the flag actually changes.
                if (value.Equals(showOnlyShareableOrganization))
                {
                    return;
                }

                showOnlyShareableOrganization = value;
                RaisePropertyChanged(() => ShowOnlyShareableOrganization);
                Init();
            }
        }

        /// <summary>
        /// Wraps one organization unit for display; Id, Path and Shared read through to the unit on
        /// each access.
        /// </summary>
        public class OrganizationViewModel
        {
            private readonly OrganizationUnit _organizationUnit;
            private readonly bool _isOrganizationAdmin;

            public Guid Id => _organizationUnit.Id;

            public string Path => _organizationUnit.Path;

            public string Shared => _organizationUnit.GetHumanReadableSharedDescription();

            public bool UserCanUse
            {
                get
                {
                    // The admin flag short-circuits the check, so CanCurrentUseThis is consulted
                    // only for non-administrators.
                    return _isOrganizationAdmin || _organizationUnit.CanCurrentUseThis();
                }
            }

            public OrganizationViewModel(OrganizationUnit organizationUnit, bool isOrganizationAdmin = false)
            {
                _organizationUnit = organizationUnit;
                _isOrganizationAdmin = isOrganizationAdmin;
            }
        }
    }
}
