using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Repository;
using JalneTro.Organization.Controller;

namespace JalneTro.Organization.ViewModels
{
    /// <summary>
    /// The DataContext of the profile sharing dialog (ProfilePermissionDialog): the accounts with
    /// their rights on the profile named ObjectName. The controllers fill it before each showing.
    /// </summary>
    [Export]
    public class ProfilePermissionDialogViewModel : NotificationObject
    {
        private string objectName;
        private ProfileItem selectedProfileItem;

        [ImportingConstructor]
        public ProfilePermissionDialogViewModel(IMessageService messageService, IDialogService dialogService, IRepositoryProxy repository)
        {
            ProfileItems = new ObservableCollection<ProfileItem>();
        }

        public ObservableCollection<ProfileItem> ProfileItems { get; }

        public string ObjectName
        {
            get { return objectName; }
            set
            {
                objectName = value;
                RaisePropertyChanged(() => ObjectName);
            }
        }

        public ProfileItem SelectedProfileItem
        {
            get { return selectedProfileItem; }
            set
            {
                selectedProfileItem = value;
                RaisePropertyChanged(() => SelectedProfileItem);
            }
        }

        /// <summary>
        /// The dialog showing this view model.
        /// </summary>
        public Window Window { get; set; }

        /// <summary>
        /// Starts a new showing: no profile named, nothing selected, no dialog.
        /// </summary>
        public void Refresh()
        {
            ObjectName = null;
            SelectedProfileItem = null;
            Window = null;
        }
    }
}
