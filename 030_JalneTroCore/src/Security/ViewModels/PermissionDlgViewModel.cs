using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using CubicOrange.Windows.Forms.ActiveDirectory;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Core.Security.Views;
using JalneTro.Shared.Enum;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.Core.Security.ViewModels
{
    /// <summary>
    /// The permission dialog: accounts (users, groups, organization units) with the rights the
    /// caller defined. An account is known by its id, or by its SID when it has no id; adding a
    /// known account again only selects it.
    /// </summary>
    public class PermissionDlgViewModel : NotificationObject, IPermissionDlgViewModel
    {
        private readonly List<PermissionItemConfig> _definedPermissions = new List<PermissionItemConfig>();
        private string _dialogTitle;
        private Visibility _organizationUnitsVisible = Visibility.Visible;
        private Account _selectedAccount;

        public PermissionDlgViewModel()
        {
            Accounts = new ObservableCollection<Account>();
            AddAccountCommand = new DelegateCommand<Window>(AddAccount);
            AddOrganizationUnitCommand = new DelegateCommand<OrganizationUnit>(AddOrganizationUnit, ou => ou != null);
            RemoveAccountCommand = new DelegateCommand(RemoveAccount, () => SelectedAccount != null);
        }

        public IRepositoryProxy RepositoryProxy { get; set; }

        public string DialogTitle
        {
            get { return _dialogTitle; }
            set
            {
                _dialogTitle = value;
                RaisePropertyChanged(() => DialogTitle);
            }
        }

        /// <summary>
        /// Whether organization units can be added as accounts.
        /// </summary>
        public Visibility OrganizationUnitsVisible
        {
            get { return _organizationUnitsVisible; }
            set
            {
                _organizationUnitsVisible = value;
                RaisePropertyChanged(() => OrganizationUnitsVisible);
            }
        }

        public ObservableCollection<Account> Accounts { get; }

        /// <summary>
        /// Selecting an account completes its rights from the defined ones: a missing right is
        /// added unchecked, a right without title gets the defined title.
        /// </summary>
        public Account SelectedAccount
        {
            get { return _selectedAccount; }
            set
            {
                _selectedAccount = value;
                if (value != null)
                {
                    foreach (var config in _definedPermissions)
                    {
                        var item = value.Permissions.FirstOrDefault(p => p.Permission == config.Permission);
                        if (item == null)
                            value.Permissions.Add(new PermissionItem { Permission = config.Permission, Title = config.Title, IsLocked = config.InitLocked });
                        else if (item.Title == null)
                            item.Title = config.Title;
                    }
                }

                RaisePropertyChanged(() => SelectedAccount);
                RemoveAccountCommand.RaiseCanExecuteChanged();
            }
        }

        public IEnumerable<OrganizationUnit> OrganizationUnits => RepositoryProxy?.GetAllOrganizationUnits(true)?.OrderBy(x => x.Title).ToList() ?? new List<OrganizationUnit>();

        /// <summary>
        /// Adds a user or group: from the Windows directory on premises, else from JalneTro. The
        /// parameter is the dialog window, owner of the picker.
        /// </summary>
        public DelegateCommand<Window> AddAccountCommand { get; }

        public DelegateCommand<OrganizationUnit> AddOrganizationUnitCommand { get; }

        public DelegateCommand RemoveAccountCommand { get; }

        /// <summary>
        /// The rights the dialog offers; accounts added in the dialog start with them.
        /// </summary>
        public void DefinePermissions(List<PermissionItemConfig> definedPermissions)
        {
            _definedPermissions.Clear();
            _definedPermissions.AddRange(definedPermissions);
        }

        /// <summary>
        /// False when the object's SID cannot be read, i.e. the directory cannot be reached.
        /// </summary>
        public bool AddDirectoryObject(DirectoryObject directoryEntry)
        {
            if (!directoryEntry.TryGetSid(out var sid))
                return false;

            Add(new Account
            {
                Id = Guid.Empty,
                AccountType = directoryEntry.SchemaClassName == "user" ? AccountTypeEnum.User : AccountTypeEnum.Group,
                Name = directoryEntry.Name,
                LoginName = directoryEntry.Upn,
                SID = sid
            });
            return true;
        }

        public void AddUserObject(PeoplePickerItem userObject)
        {
            AddSecurityAccount(userObject.Account);
        }

        public void AddSecurityAccount(SecurityAccount userObject)
        {
            Add(new Account
            {
                Id = userObject.Id,
                AccountType = userObject.AccountType,
                Name = userObject.Name,
                LoginName = userObject.LoginName,
                SID = userObject.SID
            });
        }

        private void AddOrganizationUnit(OrganizationUnit organizationUnit)
        {
            Add(new Account { Id = organizationUnit.Id, AccountType = AccountTypeEnum.OrganisationUnit, Name = organizationUnit.Title, LoginName = organizationUnit.Title });
        }

        private void Add(Account account)
        {
            var known = Accounts.FirstOrDefault(x => account.Id != Guid.Empty ? x.Id == account.Id : x.Id == Guid.Empty && x.SID == account.SID);
            if (known == null)
            {
                foreach (var config in _definedPermissions)
                {
                    account.Permissions.Add(new PermissionItem { Permission = config.Permission, Title = config.Title, IsChecked = config.InitChecked, IsLocked = config.InitLocked });
                }

                Accounts.Add(account);
                known = account;
            }

            SelectedAccount = known;
        }

        private void RemoveAccount()
        {
            Accounts.Remove(SelectedAccount);
            SelectedAccount = Accounts.FirstOrDefault();
        }

        private void AddAccount(Window window)
        {
            if (ConnectivityManager.IsOnPremises())
            {
                using (var dialog = WindowsPeoplePickerBuilder.MultiUserAndGroupPicker())
                {
                    var owner = window == null ? null : new System.Windows.Forms.NativeWindow();
                    owner?.AssignHandle(new WindowInteropHelper(window).Handle);
                    try
                    {
                        if (dialog.ShowDialog(owner) != System.Windows.Forms.DialogResult.OK)
                            return;
                    }
                    finally
                    {
                        owner?.ReleaseHandle();
                    }

                    foreach (var directoryObject in dialog.SelectedObjects)
                    {
                        if (!AddDirectoryObject(directoryObject))
                        {
                            DirectoryObjectExtensions.ShowOfflineWarning(window);
                            return;
                        }
                    }
                }
            }
            else
            {
                var viewModel = new JalneTroPeoplePickerViewModel(() => RepositoryProxy?.IsOnline ?? false, true, true, JalneTroPeoplePickerViewModel.SearchViaOrganizationWebServiceClient);
                var view = new JalneTroPeoplePicker { DataContext = viewModel, Owner = window };
                if (view.ShowDialog() != true)
                    return;

                foreach (var account in viewModel.SelectedResults.Where(x => x != null).ToList())
                {
                    AddSecurityAccount(account);
                }
            }
        }
    }
}
