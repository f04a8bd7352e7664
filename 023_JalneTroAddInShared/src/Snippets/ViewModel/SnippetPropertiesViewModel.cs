/*
 * Backs the properties dialog of a snippet or snippet group. It wraps the item, exposes type and
 * language arrays that the caller assigns, and derives summary texts and change history from them.
 * It also edits the item's permission list by adding accounts from a picker or removing the
 * selected one. The constructor sets Item first, which subscribes to localization edits so
 * CanBeSaved is re-announced. It then builds the commands and reads the auto-text hotkey once.
 * AvailableTypes and AvailableDocumentLanguages must both be assigned before the joined texts are
 * read, because those getters enumerate both arrays.
 */
using CubicOrange.Windows.Forms.ActiveDirectory;
using JalneTro.Controls.Helper;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Security;
using JalneTro.Core.Settings;
using JalneTro.Core.Utilities;
using JalneTro.Shared.Enum;
using JalneTro.UI.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    public partial class SnippetPropertiesViewModel : BaseViewModel
    {
        private SnippetTypeViewModel _selectedType;

        private SnippetTypeViewModel[] _availableTypes;

        private bool _isNew;

        private LanguageItem _selectedDataLanguage;

        private SnippetLanguageItem[] _availableDocumentLanguages;

        private LanguageItem[] _availableUiLanguages;

        private BaseLocalizationViewModel _selectedLocalization;

        private BaseSnippetViewModel _item;

        private PermissionViewModel _selectedPermission;

        private bool _canEditPermissions;

        /// <summary>
        /// The auto-text shortcut, flag and tooltip are computed once here and are get-only, so a
        /// hotkey changed while the dialog is open is not reflected.
        /// </summary>
        public SnippetPropertiesViewModel(BaseSnippetViewModel item)
        {
            Item = item;

            AddAccountButtonClickCommand = new DelegateCommand<Window>(AddAccountButtonClick);
            AddJalneTroAccountCommand = new DelegateCommand<Window>(AddJalneTroAccount);
            AddWindowsAccountCommand = new DelegateCommand<Window>(AddWindowsAccount);
            DeletePermissionCommand = new DelegateCommand(DeletePermission, CanDeletePermission);

            (bool isAutoTextEnabled, string autoTextShortcut) = GetAutoTextShortcutString();
            IsAutoTextEnabled = isAutoTextEnabled;
            AutoTextShortcut = autoTextShortcut;
            AutoTextTooltip = IsAutoTextEnabled ? string.Format(Resource.SnippetPropertiesUseAutoTextToolTip, AutoTextShortcut) : Resource.SnippetPropertiesUseAutoTextToolTipDisabled;
        }

        /// <summary>
        /// Returns (true, text) when the hotkey configuration has a hotkey for the current UI
        /// language, otherwise (false, null). In the null case the constructor picks the disabled
        /// tooltip and does not format the shortcut.
        /// </summary>
        private (bool IsAutoTextEnabled, string AutoTextShortcut) GetAutoTextShortcutString()
        {
            JalneTroSettings settings = JalneTroSettingsProvider<JalneTroSettings>.Settings;
            (ModifierKeys Modifiers, Key Key)? selectedHotKey = settings.SnippetHotKeyConfig.TryGetSelectedHotKey(settings.CurrentUiLanguageId);
            if (selectedHotKey != null)
            {
                return (true, HotkeyStringParser.GetHotKeyText(selectedHotKey.Value.Modifiers, selectedHotKey.Value.Key));
            }
            return (false, null);
        }

        /// <summary>
        /// Gates DeletePermissionCommand; it is re-queried because the SelectedPermission setter
        /// calls RaiseCanExecuteChanged.
        /// </summary>
        private bool CanDeletePermission()
        {
            return SelectedPermission != null;
        }

        /// <summary>
        /// After removal the first remaining permission becomes selected. If the list is now empty
        /// this is null, which disables the delete command again.
        /// </summary>
        private void DeletePermission()
        {
            Item.Permissions.Remove(SelectedPermission);
            SelectedPermission = Item.Permissions.FirstOrDefault();
        }

        /// <summary>
        /// On-premises installations add Windows users and groups from the directory picker;
        /// otherwise accounts come from the JalneTro account picker.
        /// </summary>
        private void AddAccountButtonClick(Window window)
        {
            if (IsOnPremises)
            {
                AddWindowsAccount(window);
            }
            else
            {
                AddJalneTroAccount(window);
            }
        }

        /// <summary>
        /// Shows a multi-select user and group picker owned by the WPF window, and adds each chosen
        /// directory object that yields a SID as a permission. Windows accounts get Guid.Empty as
        /// Id, so AddPermission tells them apart only by SID.
        /// </summary>
        private void AddWindowsAccount(Window window)
        {
            using (DirectoryObjectPickerDialog dlg = WindowsPeoplePickerBuilder.MultiUserAndGroupPicker())
            {
                // The WPF window handle is wrapped so the WinForms dialog is parented to the
                // dialog window.
                if (dlg.ShowDialog(new JalneTro.Core.Helper.WindowWrapper(new System.Windows.Interop.WindowInteropHelper(window).Handle)) == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (DirectoryObject directoryObject in dlg.SelectedObjects)
                    {
                        if (directoryObject.TryGetSid(out string sid))
                        {
                            // Any schema class other than "user" is recorded as a group.
                            SecurityAccount result = new SecurityAccount()
                            {
                                AccountType = directoryObject.SchemaClassName == "user" ? AccountTypeEnum.User : AccountTypeEnum.Group,
                                Id = Guid.Empty,
                                Name = directoryObject.Name,
                                SID = sid
                            };
                            AddPermission(result);
                        }
                        else
                        {
                            // Returning here stops processing the remaining selections; objects
                            // handled earlier in the loop stay added.
                            DirectoryObjectExtensions.ShowOfflineWarning(window);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks for an existing entry by SID, so picking the same account twice only re-selects
        /// it. A new entry starts with using permission and without modify permission, and the
        /// added or found entry becomes the selection.
        /// </summary>
        private void AddPermission(SecurityAccount result)
        {
            PermissionViewModel permission = Item.Permissions.FirstOrDefault(p => p.SID == result.SID);
            if (permission == null)
            {
                permission = new PermissionViewModel
                {
                    AccountType = result.AccountType,
                    HasModifyPermission = false,
                    HasUsingPermission = true,
                    AccountId = result.Id,
                    SID = result.SID,
                    Text = result.Name
                };
                Item.Permissions.Add(permission);
            }
            SelectedPermission = permission;
        }

        public BaseSnippetViewModel Item
        {
            get { return _item; }
            private set
            {
                // The new item's localization changes are hooked so that editing a name re-raises
                // CanBeSaved. An item that is neither a snippet nor a group gets no subscription.
                if (_item != value)
                {
                    if (value is SnippetViewModel svm)
                    {
                        svm.Localization.ItemPropertyChanged += Item_LocalizationChanged;
                    }
                    else if (value is SnippetGroupViewModel sgvm)
                    {
                        sgvm.Localization.ItemPropertyChanged += Item_LocalizationChanged;
                    }

                    if (_item is SnippetViewModel)
                    {
                        ((SnippetGroupViewModel)_item).Localization.ItemPropertyChanged -= Item_LocalizationChanged;
                    }
                    else if (_item is SnippetGroupViewModel sgvmOld)
                    {
                        sgvmOld.Localization.ItemPropertyChanged -= Item_LocalizationChanged;
                    }
                    
                }
                RaisePropertyChanged(ref _item, value, nameof(Item));
            }
        }
        
        public bool IsSnippet
        {
            get { return Item is SnippetViewModel; }
        }

        /// <summary>
        /// Any property change on any localization re-announces CanBeSaved, whatever property it
        /// was.
        /// </summary>
        private void Item_LocalizationChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(CanBeSaved));
        }

        /// <summary>
        /// Composed on each read and never announced. For example, parent path "A/B" and title "X"
        /// give "A/B/X", and an item without a parent gives just "X".
        /// </summary>
        public string SnippetPath
        {
            get { return (Item.Parent == null ? "" : Item.Parent.Path + "/") + Item.DisplayTitle; }
        }

        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                RaisePropertyChanged(ref _isNew, value, nameof(IsNew));
            }
        }

        public SnippetTypeViewModel[] AvailableTypes
        {
            get
            {
                return _availableTypes;
            }
            // Also announces both texts derived from the types, since they are computed from this
            // array.
            set
            {
                RaisePropertyChanged(ref _availableTypes, value, nameof(AvailableTypes));
                RaisePropertyChanged(nameof(AvailableDataLanguagesText), nameof(AvailableTypesText));
            }
        }

        public SnippetTypeViewModel SelectedType
        {
            get
            {
                return _selectedType;
            }
            // For snippets, auto-text is offered only for the OpenXml type. Picking another type
            // or null sets IsAutoTextAvailable to false, which in SnippetViewModel also clears
            // IsAutoText and AutoText.
            set
            {
                RaisePropertyChanged(ref _selectedType, value, nameof(SelectedType));
                if (Item is SnippetViewModel svm)
                {
                    svm.IsAutoTextAvailable = SelectedType?.SnippetType == SnippetType.OpenXml;
                }
            }
        }

        public LanguageItem SelectedDataLanguage
        {
            get
            {
                return _selectedDataLanguage;
            }
            set
            {
                RaisePropertyChanged(ref _selectedDataLanguage, value, nameof(SelectedDataLanguage));
            }
        }

        public SnippetLanguageItem[] AvailableDocumentLanguages
        {
            get
            {
                return _availableDocumentLanguages;
            }
            set
            {
                RaisePropertyChanged(ref _availableDocumentLanguages, value, nameof(AvailableDocumentLanguages));
                RaisePropertyChanged(nameof(AvailableDataLanguagesText));
            }
        }

        /// <summary>
        /// Inner join of types that have an actual LCID with document languages whose culture LCID
        /// matches. In the selector, l is the type and r the language. For example, types with
        /// LCIDs 1031 and 1033 and only a 1033 language give one entry. A type matched by several
        /// languages yields one entry per match, and a type with no match is dropped.
        /// </summary>
        public string AvailableDataLanguagesText
        {
            get
            {
                return string.Join(", ", AvailableTypes
                            .Where(t => t.ActualLcid.HasValue)
                            .Join(AvailableDocumentLanguages, t => t.ActualLcid.Value, l => l.Culture.LCID, (l, r) => r.ToString()));
            }
        }

        /// <summary>
        /// Uses the same join as AvailableDataLanguagesText, pairing the type's created and
        /// modified data with the language name. Being an iterator, nothing runs until enumeration
        /// starts, and each enumeration redoes the join.
        /// </summary>
        public IEnumerable<SnippetDataChangeInformationViewModel> DataChangeInformation
        {
            get
            {
                var list = AvailableTypes
                            .Where(t => t.ActualLcid.HasValue)
                            .Join(AvailableDocumentLanguages, t => t.ActualLcid.Value, l => l.Culture.LCID, (l, r) => new { l.CreatedBy, l.CreatedOn, l.ModifiedBy, l.ModifiedOn, Language = r.ToStringWithoutRecognized() })
                            .ToList();

                foreach (var item in list)
                {
                    yield return new SnippetDataChangeInformationViewModel(item.CreatedBy, item.CreatedOn, item.ModifiedBy, item.ModifiedOn, item.Language);
                }
            }
        }

        /// <summary>
        /// Display names are de-duplicated. For example, types named "Text", "Text" and "Image"
        /// give "Text, Image".
        /// </summary>
        public string AvailableTypesText
        {
            get
            {
                return string.Join(", ", AvailableTypes
                            .Select(t => t.DisplayName)
                            .Distinct());
            }
        }

        public string AutoTextShortcut { get; }

        public bool IsAutoTextEnabled { get; }

        public string AutoTextTooltip { get; }

        public LanguageItem[] AvailableUiLanguages
        {
            get
            {
                return _availableUiLanguages;
            }
            set
            {
                RaisePropertyChanged(ref _availableUiLanguages, value, nameof(AvailableUiLanguages));
            }
        }

        public BaseLocalizationViewModel SelectedLocalization
        {
            get
            {
                return _selectedLocalization;
            }
            set
            {
                RaisePropertyChanged(ref _selectedLocalization, value, nameof(SelectedLocalization));
            }
        }

        /// <summary>
        /// True when at least one localization has a name that is not blank; an empty localization
        /// collection gives false.
        /// </summary>
        public bool CanBeSaved
        {
            get { return _item.Localization.Any(l => !string.IsNullOrWhiteSpace(l.Name)); }
        }

        public PermissionViewModel SelectedPermission
        {
            get
            {
                return _selectedPermission;
            }
            set
            {
                // The derived flag and the delete command's enablement both follow the selection,
                // so they are refreshed in the same setter.
                RaisePropertyChanged(ref _selectedPermission, value, nameof(SelectedPermission));
                RaisePropertyChanged(nameof(HasSelectedPermission));
                DeletePermissionCommand.RaiseCanExecuteChanged();
            }
        }

        public bool CanEditPermissions
        {
            get
            {
                return _canEditPermissions;
            }
            set
            {
                RaisePropertyChanged(ref _canEditPermissions, value, nameof(CanEditPermissions));
            }
        }

        public bool HasSelectedPermission
        {
            get { return SelectedPermission != null; }
        }

        public ICommand AddAccountButtonClickCommand { get; }

        public ICommand AddWindowsAccountCommand { get; }

        public ICommand AddJalneTroAccountCommand { get; }

        public DelegateCommand DeletePermissionCommand { get; }

        /// <summary>
        /// Read from the network status on each access; no change notification is raised when
        /// connectivity changes.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return JalneTro.Core.Network.NetworkAdapterStatus.IsAvailable;
            }
        }

        /// <summary>
        /// Taken from the item's main view model, and decides which picker AddAccountButtonClick
        /// opens.
        /// </summary>
        public bool IsOnPremises
        {
            get
            {
                return Item.MainViewModel.IsOnPremises;
            }
        }
    }
}
