using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core;
using JalneTro.Core.DialogService;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Core.Security;
using JalneTro.Core.Security.ViewModels;
using JalneTro.Core.Security.Views;
using JalneTro.Organization.Controller;
using JalneTro.Shared.Enum;
using Resources = JalneTro.Core.Resources;

namespace JalneTro.Organization.ViewModels
{
    /// <summary>
    /// The DataContext of the profile sharing dialog (ProfilePermissionDialog): the accounts with
    /// their rights on the profile named ObjectName. The controllers fill it before each showing
    /// and read the rows back after OK; accounts are added and removed in the dialog.
    /// </summary>
    [Export]
    public class ProfilePermissionDialogViewModel : NotificationObject
    {
        private readonly IMessageService messageService;
        private readonly IRepositoryProxy repository;
        private string objectName;
        private ProfileItem selectedProfileItem;

        [ImportingConstructor]
        public ProfilePermissionDialogViewModel(IMessageService messageService, IDialogService dialogService, IRepositoryProxy repository)
        {
            this.messageService = messageService;
            this.repository = repository;
            ProfileItems = new ObservableCollection<ProfileItem>();
            AddAccountCommand = new DelegateCommand(AddAccount);
            RemoveAccountCommand = new DelegateCommand(RemoveAccount, () => SelectedProfileItem != null && SelectedProfileItem.Changable);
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
                RemoveAccountCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Adds users and groups: from the Windows directory on premises, else from JalneTro.
        /// </summary>
        public DelegateCommand AddAccountCommand { get; }

        /// <summary>
        /// Removes the selected row; the row that is not Changable (the owner) stays.
        /// </summary>
        public DelegateCommand RemoveAccountCommand { get; }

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

        private void AddAccount()
        {
            if (ConnectivityManager.IsOnPremises())
            {
                AddDirectoryAccounts();
            }
            else
            {
                AddJalneTroAccounts();
            }
        }

        private void AddDirectoryAccounts()
        {
            using (var dialog = WindowsPeoplePickerBuilder.MultiUserAndGroupPicker())
            {
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                foreach (var directoryObject in dialog.SelectedObjects)
                {
                    // Without its SID an account cannot be shared; it is missing when the directory
                    // cannot be reached.
                    if (!directoryObject.TryGetSid(out var sid))
                    {
                        messageService.Warning(Resources.OfflineWarningTitle, Resources.OfflineWarningText);
                        return;
                    }

                    Add(directoryObject.SchemaClassName == "user" ? AccountTypeEnum.User : AccountTypeEnum.Group, Guid.Empty, sid, directoryObject.Name, directoryObject.Upn);
                }
            }
        }

        private void AddJalneTroAccounts()
        {
            var viewModel = new JalneTroPeoplePickerViewModel(() => repository.IsOnline, true, true, JalneTroPeoplePickerViewModel.SearchViaOrganizationWebServiceClient);
            var view = new JalneTroPeoplePicker { DataContext = viewModel, Owner = Window };
            if (view.ShowDialog() != true)
            {
                return;
            }

            foreach (var account in viewModel.SelectedResults.Where(x => x != null).ToList())
            {
                Add(account.AccountType, account.Id, account.SID, account.Name, account.LoginName);
            }
        }

        /// <summary>
        /// A new row has no share id and no right ticked, with Text as "Title (LoginName)" the way
        /// the callers read it back. An account already listed (by id, or by SID when it has no id)
        /// is only selected.
        /// </summary>
        private void Add(AccountTypeEnum accountType, Guid accountId, string sid, string name, string loginName)
        {
            var item = ProfileItems.FirstOrDefault(x => accountId != Guid.Empty ? x.AccountId == accountId : x.SID == sid);
            if (item == null)
            {
                item = new ProfileItem
                {
                    Changable = true,
                    ImageSource = accountType == AccountTypeEnum.User ? StaticResources.AccountTypeIconUserSmall : accountType == AccountTypeEnum.Group ? StaticResources.AccountTypeIconUserGroupSmall : StaticResources.AccountTypeIconJalneTroUserGroupSmall,
                    ProfileShareId = Guid.Empty,
                    AccountId = accountId,
                    AccountType = accountType,
                    SID = sid,
                    Text = name + (!string.IsNullOrEmpty(loginName) ? " (" + loginName + ")" : string.Empty)
                };
                ProfileItems.Add(item);
            }

            SelectedProfileItem = item;
        }

        private void RemoveAccount()
        {
            ProfileItems.Remove(SelectedProfileItem);
            SelectedProfileItem = ProfileItems.FirstOrDefault();
        }
    }
}
