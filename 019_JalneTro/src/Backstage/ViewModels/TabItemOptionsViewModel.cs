using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Win32;
using JalneTro.Controls.Helper;
using JalneTro.Core.Classes;
using JalneTro.Core.Helper;
using JalneTro.Core.Interfaces;
using JalneTro.Core.Network;
using JalneTro.Core.Repository;
using JalneTro.Core.Settings;

namespace JalneTro.Backstage.ViewModels
{
    /// <summary>
    /// Exported for MEF; the options tab creates it and calls OnNavigatedTo each time the page is
    /// shown, which fills the lists lazily.
    /// </summary>
    [Export]
    public class TabItemOptionsViewModel : NotificationObject
    {
        [Import] private IMessageService messageService;

        [Import] private IRepositoryProxy repositoryProxy;
        /// <summary>
        /// Opened writable on the first read of AutoStart and reused by its setter, so the setter
        /// relies on the getter having run first.
        /// </summary>
        private RegistryKey registryKeyAutoStartUser;
        private bool autoStartEnabledChecked;
        private LanguageItem _selectedUiLanguage;
        private SkinColorDefinition _selectedSkinEntry;
        private bool _hardwareRenderingChanged;

        /// <summary>
        /// Runs its registry check only once per instance; afterwards it only re-raises the two
        /// property notifications.
        /// </summary>
        private void CheckAutoStartEnabledOnMachineLevel()
        {
            if (!autoStartEnabledChecked)
            {
                // Any registry failure leaves AutoStartEnabled true, so the per-user option stays
                // editable.
                try
                {
                    //Assume it's possible
                    AutoStartEnabled = true;

                    // A machine-wide Run entry means the client starts for every user anyway, so
                    // the per-user checkbox is locked and shown as checked.
                    var prgmKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false);
                    if (prgmKey?.GetValue("JalneTro Client") != null)
                    {
                        AutoStartEnabled = false;
                        AutoStart = true;
                    }
                    else
                    {
                        // On 64-bit Windows a 32-bit install may register under the WOW64 view, so
                        // that key is checked as a fallback.
                        prgmKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", false);
                        if (prgmKey?.GetValue("JalneTro Client") != null)
                        {
                            AutoStartEnabled = false;
                            AutoStart = true;
                        }
                    }
                }
                catch { }
            }

            RaisePropertyChanged(() => AutoStartEnabled);
            RaisePropertyChanged(() => AutoStart);
            // Set after the notifications so later navigations skip the registry lookup.
            autoStartEnabledChecked = true;
        }

        public bool AutoStartEnabled { get; set; }


        /// <summary>
        /// Reflects whether a per-user Run entry exists; it always reads true when a machine-wide
        /// entry makes the setting read-only.
        /// </summary>
        public bool AutoStart
        {
            get
            {
                //Not possible, nothing to change here;
                if (!AutoStartEnabled)
                {
                    return true;
                }

                try
                {
                    // Opened on demand so an inaccessible key is only retried while it stays null.
                    if (registryKeyAutoStartUser == null)
                    {
                        registryKeyAutoStartUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                    }

                    if (registryKeyAutoStartUser?.GetValue("JalneTro Client") != null)
                    {
                        return true;
                    }
                }
                catch { }

                // A missing key, a missing value or a registry error all read as false.
                return false;
            }
            set
            {
                // Compares against the live registry state, so setting the current value writes
                // nothing.
                if (AutoStart != value)
                {
                    // The notification is raised before the registry write, so bindings that
                    // re-read at once still see the old value.
                    RaisePropertyChanged(() => AutoStart);

                    if (AutoStartEnabled)
                    {
                        if (value)
                        {
                            // Quotes the path so spaces survive; the switches make the autostarted
                            // client start hidden and silent.
                            registryKeyAutoStartUser?.SetValue("JalneTro Client", "\"" + Assembly.GetExecutingAssembly().Location + "\" /hidden /silent");
                        }
                        else
                        {
                            // Passing false avoids an exception when the value is already gone.
                            registryKeyAutoStartUser?.DeleteValue("JalneTro Client", false);
                        }
                    }
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<LanguageItem> UiLanguages { get; private set; }

        public LanguageItem SelectedUiLanguage
        {
            get => _selectedUiLanguage;
            set
            {
                // Null is ignored so a cleared selection in the list cannot drop the chosen
                // language.
                if (value != null && !value.Equals(_selectedUiLanguage))
                {
                    _selectedUiLanguage = value;
                    RaisePropertyChanged(() => SelectedUiLanguage);
                    // CanChangeLanguage compares against the stored language, so the command is
                    // re-evaluated on each selection.
                    ChangeLanguage.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The language block stays hidden until at least one user language has been loaded.
        /// </summary>
        public Visibility LanguageInformationVisibility
        {
            get
            {
                if (UiLanguages != null && UiLanguages.Count > 0)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        public DelegateCommand ChangeLanguage { get; set; }

        [ImportingConstructor]
        public TabItemOptionsViewModel(IEventAggregator eventAggregator, IRepositoryProxy repositoryProxy)
        {
            this.repositoryProxy = repositoryProxy;
            ChangeLanguage = new DelegateCommand(ChangeLanguageInternal, CanChangeLanguage);
            
            // After synchronization the repository's languages are known; UiLanguages is rebuilt
            // while empty, later events just re-notify.
            repositoryProxy.SynchronizeFinishedEvent += (sender, args) =>
            {
                FillUiLanguages();
                RaisePropertyChanged(() => LanguageInformationVisibility);
            };
            ConnectivityManager.ConnectivityChanged += (sender, args) => RaisePropertyChanged(() => LanguageInformationVisibility);
        }

        /// <summary>
        /// Enabled only when the chosen language differs from the saved one, so restarting into the
        /// same language is prevented.
        /// </summary>
        protected bool CanChangeLanguage()
        {
            return SelectedUiLanguage != null && 
                   JalneTroSettingsProvider.Settings.CurrentUiLanguageId != ((System.Globalization.CultureInfo)SelectedUiLanguage.Culture).LCID;
        }

        /// <summary>
        /// The LCID is saved before the restart so the new process picks it up.
        /// </summary>
        protected void ChangeLanguageInternal()
        {
            JalneTroSettingsProvider.Settings.CurrentUiLanguageId = ((System.Globalization.CultureInfo)SelectedUiLanguage.Culture).LCID;
            ApplicationHelper.RestartJalneTro();
        }

        private void FillUiLanguages()
        {
            if (UiLanguages == null || UiLanguages.Count == 0)
            {
                // Only user languages, ordered by Sort; each is paired with its default-UI flag.
                var lang = LanguageItem.CreateLanguageItems(
                    repositoryProxy.Languages.Where(t => t.IsUserLanguage).OrderBy(x => x.Sort).Select(x => (new System.Globalization.CultureInfo(x.LCID), x.IsDefaultUiLanguage)),
                    LanguageItem.LanguageType.User, true);
                UiLanguages = new System.Collections.ObjectModel.ObservableCollection<LanguageItem>(lang);

                // Matches the exact UI culture first, then its parent; e.g. de-CH falls back to de
                // when only de is offered.
                SelectedUiLanguage = UiLanguages.FirstOrDefault(x => ((System.Globalization.CultureInfo)x.Culture).LCID == Thread.CurrentThread.CurrentUICulture.LCID);
                if (SelectedUiLanguage == null && !Thread.CurrentThread.CurrentUICulture.IsNeutralCulture)
                {
                    SelectedUiLanguage = UiLanguages.FirstOrDefault(x => ((System.Globalization.CultureInfo)x.Culture).LCID == Thread.CurrentThread.CurrentUICulture.Parent.LCID);
                }
            }
            if (UiLanguages != null)
            {
                RaisePropertyChanged(() => UiLanguages);
                RaisePropertyChanged(() => SelectedUiLanguage);
                RaisePropertyChanged(() => LanguageInformationVisibility);
            }
        }

        
        public List<SkinColorDefinition> AllSkinEntries { get; set; }
        public SkinColorDefinition SelectedSkinEntry
        {
            get
            {
                return this._selectedSkinEntry;
            }

            set
            {
                // Null is ignored so a cleared list selection does not reset the skin.
                if (value != null)
                {
                    this._selectedSkinEntry = value;
                    this.RaisePropertyChanged(() => this.SelectedSkinEntry);
                    // The skin is applied immediately, before any save, so the preview is live.
                    MainView.ApplySkin(this._selectedSkinEntry.Name);

                    // Change in the color scheme may have changed certain stored rendering icons, therefore trigger a refresh.
                    var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                    eventAggregator.GetEvent<ShellThemeChangedEvent>().Publish(this._selectedSkinEntry.Name);
                }
            }
        }

        /// <summary>
        /// True means WPF's default mode, which may use the GPU; false forces software rendering
        /// for the whole process.
        /// </summary>
        public bool HardwareRendering
        {
            get
            {
                return RenderOptions.ProcessRenderMode == System.Windows.Interop.RenderMode.Default;
            }

            set
            {
                if (value)
                {
                    RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.Default;
                }
                else
                {
                    RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                }

                JalneTroSettingsProvider.Settings.HardwareRendering = value;
                // Saved at once, so each toggle writes the settings file.
                JalneTroSettingsProvider.SaveSettings();
                RaisePropertyChanged(() => this.HardwareRendering);
                // Raised after every set, even an unchanged value, so the UI can show a restart
                // hint.
                this.HardwareRenderingChanged = true;
            }
        }

        public bool HardwareRenderingChanged
        {
            get { return _hardwareRenderingChanged; }
            set
            {
                _hardwareRenderingChanged = value;
                RaisePropertyChanged(() => this.HardwareRenderingChanged);
            }
        }

        private void FillSkinEntries()
        {
            // Filled once; an empty list is refilled.
            if (AllSkinEntries == null || AllSkinEntries.Count == 0)
            {
                AllSkinEntries = SkinColorDefintions.SkinColors;
                var activeSkin = JalneTroSettingsProvider.Settings.ActiveSkin;
                if (!string.IsNullOrWhiteSpace(activeSkin))
                {
                    // A stored skin name that no longer exists yields null and falls through to
                    // the first entry.
                    SelectedSkinEntry = AllSkinEntries.FirstOrDefault(x => x.Name == activeSkin);
                }
                if (SelectedSkinEntry == null)
                {
                    // First throws if the skin list is empty.
                    SelectedSkinEntry = AllSkinEntries.First();
                }

                RaisePropertyChanged(() => AllSkinEntries);
            }
        }
   
        /// <summary>
        /// Order matters little, but autostart is checked first so its bindings are correct before
        /// the lists load.
        /// </summary>
        public void OnNavigatedTo()
        {
            CheckAutoStartEnabledOnMachineLevel();
            FillUiLanguages();
            FillSkinEntries();
        }
    }
}
