/*
 * Holds the group boxes shown on the organization ribbon tab and exposes them as bindable
 * properties. The constructor fills every slot with a fresh concrete Ribbon*GroupBox. Each setter
 * replaces the stored box and raises a change notification only when a different object is
 * assigned, so bound ribbon controls update when a box is swapped. Other view models reach the
 * boxes either through these properties or through Adapter, which wraps this instance on demand.
 * The tab header text comes from the shared resource class.
 */
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core;
using JalneTro.Ribbon;
using JalneTro.Ribbon.Interface;
using System.ComponentModel.Composition;

namespace JalneTro.Organization.ViewModels
{
    /// <summary>
    /// Exported under its own concrete type, so MEF imports must ask for
    /// OrganizationRibbonTabViewModel rather than a base class or interface contract.
    /// </summary>
    [Export(typeof(OrganizationRibbonTabViewModel))]
    public class OrganizationRibbonTabViewModel : NotificationObject
    {
        private JalneTro.Ribbon.Interface.IOrganizationUnitGroupBox organizationUnitGroupBox;
        private JalneTro.Ribbon.Interface.IUserGroupBox userGroupBox;
        private JalneTro.Ribbon.Interface.IProfileGroupBox profileGroupBox;
        private JalneTro.Ribbon.Interface.IUserAdministrationGroupBox administrationGroupBox;
        private JalneTro.Ribbon.Interface.IManagementGroupBox managementGroupBox;
        private JalneTro.Ribbon.Interface.IFieldOptionsGroupBox fieldOptionsGroupBox;
        private JalneTro.Ribbon.Interface.ISchedulingGroupBox _schedulingGroupBox;

        #region Constructor

        /// <summary>
        /// MEF calls this parameterless constructor. Assigning through the properties rather than
        /// the fields raises a PropertyChanged for each of the seven boxes, though nothing can be
        /// listening yet at this point.
        /// </summary>
        [ImportingConstructor]
        public OrganizationRibbonTabViewModel()
        {
            OrganizationUnitGroupBox = new RibbonOrganizationGroupBox();
            UserGroupBox = new RibbonUserGroupBox();
            ProfileGroupBox = new RibbonProfileGroupBox();
            AdministrationGroupBox = new RibbonUserAdministrationGroupBox();
            ManagementGroupBox = new RibbonManagementGroupBox();
            FieldOptionsGroupBox = new RibbonFieldOptionsGroupBox();
            SchedulingGroupBox = new RibbonSchedulingGroupBox();
        }
        
        /// <summary>
        /// Builds a new RibbonTabAdapter around this view model on every read, so two reads return
        /// two different adapter objects.
        /// </summary>
        public RibbonTabAdapter Adapter => new RibbonTabAdapter(this);

        #endregion


        #region GroupBoxes

        public JalneTro.Ribbon.Interface.IOrganizationUnitGroupBox OrganizationUnitGroupBox
        {
            get => organizationUnitGroupBox;
            set
            {
                // With interface-typed operands this is a reference comparison. Assigning the same
                // instance is a no-op, while any other instance replaces the field and notifies.
                if (organizationUnitGroupBox == value)
                    return;

                organizationUnitGroupBox = value;
                RaisePropertyChanged(() => OrganizationUnitGroupBox);
            }
        }

        public JalneTro.Ribbon.Interface.IUserGroupBox UserGroupBox
        {
            get => userGroupBox;
            set
            {
                if (userGroupBox == value)
                    return;

                userGroupBox = value;
                RaisePropertyChanged(() => UserGroupBox);
            }
        }

        public JalneTro.Ribbon.Interface.IProfileGroupBox ProfileGroupBox
        {
            get => profileGroupBox;
            set
            {
                if (profileGroupBox == value)
                    return;

                profileGroupBox = value;
                RaisePropertyChanged(() => ProfileGroupBox);
            }
        }

        public JalneTro.Ribbon.Interface.IUserAdministrationGroupBox AdministrationGroupBox
        {
            get => administrationGroupBox;
            set
            {
                if (administrationGroupBox == value)
                    return;
                
                administrationGroupBox = value;
                RaisePropertyChanged(() => AdministrationGroupBox);
            }
        }

        public JalneTro.Ribbon.Interface.IManagementGroupBox ManagementGroupBox
        {
            get => managementGroupBox;
            set
            {
                if (managementGroupBox == value)
                {
                    return;
                }
                
                managementGroupBox = value;
                RaisePropertyChanged(() => ManagementGroupBox);
            }
        }

        public IFieldOptionsGroupBox FieldOptionsGroupBox
        {
            get => fieldOptionsGroupBox;
            set
            {
                if (fieldOptionsGroupBox == value)
                {
                    return;
                }
                
                fieldOptionsGroupBox = value;
                RaisePropertyChanged(() => FieldOptionsGroupBox);
            }
        }

        public ISchedulingGroupBox SchedulingGroupBox
        {
            get => _schedulingGroupBox;
            set
            {
                // Same guard as the other setters, written on one line. Assigning null when the
                // field is already null also returns without notifying.
                if (_schedulingGroupBox == value) return;
                _schedulingGroupBox = value;
                RaisePropertyChanged(() => SchedulingGroupBox);
            }
        }

        #endregion


        #region OrganizationRibbonTab

        /// <summary>
        /// Read-only and never notified. The header text is read from the resource class each time
        /// the binding asks for it.
        /// </summary>
        public string RibbonTabHeader => JalneTro.Core.Resources.RibbonTabHeaderOrganization;

        #endregion
    }
}
