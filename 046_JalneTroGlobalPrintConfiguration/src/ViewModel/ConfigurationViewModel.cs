/*
 * Turns a loaded global print configuration into an editable dialog state. The constructor sorts
 * the configured printers by priority and renumbers them 0..n-1. It then merges the printers
 * installed on this machine with the configured ones into a checkbox list and fills the lookup
 * lists the editor offers. The view then calls the internal methods to add or remove papers,
 * toggle printers and reorder them by drag and drop, and each call raises change notifications so
 * bindings refresh. Priorities are kept equal to each printer's index in Configuration.Printers:
 * SelectPrinter and ChangePrinterPriority depend on that and restore it after every change.
 */
namespace JalneTro.GlobalPrintConfigurationProvider.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using Core.DialogService;
    using Core.JalneTroService;
    using Core.Print;
    using Core.Repository;
    using Microsoft.Practices.Prism;
    using Microsoft.Practices.Prism.ViewModel;
    using Microsoft.Practices.ServiceLocation;
    using Resources;

    /// <summary>
    /// The dialog contract is met with CanClose always returning true and Close doing nothing, so
    /// this model never vetoes closing.
    /// </summary>
    public class ConfigurationViewModel : NotificationObject, IDialogViewModel
    {
        /// <summary>
        /// Resolved in the public constructor and read only by InitializeLists, for organisation
        /// units and languages.
        /// </summary>
        private readonly IRepositoryProxy repositoryProxy;

        /// <summary>
        /// A snapshot of the installed printers, taken once in the constructor; SelectPrinter
        /// copies tray data from these entries, so a printer installed after the dialog opened is
        /// not found.
        /// </summary>
        private readonly List<PrinterDevice> printerDevices;

        /// <summary>
        /// The protected setter lets the design-time subclass supply sample data.
        /// </summary>
        public GlobalPrintConfiguration Configuration { get; protected set; }

        public Dictionary<Guid, string> OrganizationUnits { get; set; }

        public Dictionary<PageFormats, string> PaperFormats { get; set; }

        public List<string> PaperGroups { get; set; }

        public Dictionary<PageOrientations, string> PaperOrientations { get; set; }

        public Dictionary<int, string> Languages { get; set; }

        /// <summary>
        /// One entry per installed printer, plus one for each configured printer that is not
        /// installed; all names are upper-cased.
        /// </summary>
        public List<PrinterItem> PrinterItems { get; set; }

        public bool IsPrinterConfigurationAvailable
        {
            get { return this.Configuration.Printers.Count > 0; }
        }

        /// <summary>
        /// The inverse lets bindings show a hint while no printer is configured.
        /// </summary>
        public bool IsNoPrinterConfigurationAvailable
        {
            get { return !this.IsPrinterConfigurationAvailable; }
        }

        /// <summary>
        /// Used by the design-time subclass; it leaves repositoryProxy, printerDevices and all
        /// lookup lists unset.
        /// </summary>
        protected ConfigurationViewModel()
        {
        }

        public ConfigurationViewModel(GlobalPrintConfiguration configuration)
        {
            this.Configuration = configuration;
            // OrderBy is stable, so stored priorities 5, 2, 9 give the order 2, 5, 9, which is
            // renumbered 0, 1, 2; the index-based priority arithmetic below needs this.
            this.Configuration.Printers = new ObservableCollection<Printer>(this.Configuration.Printers.OrderBy(x => x.Priority));
            for (int i = 0; i < this.Configuration.Printers.Count; i++)
            {
                this.Configuration.Printers[i].Priority = i;
            }

            // Must be resolved before InitializeLists runs.
            this.repositoryProxy = ServiceLocator.Current.GetInstance<IRepositoryProxy>();

            this.PrinterItems = new List<PrinterItem>();
            this.printerDevices = PrinterHelper.GetPrinters();
            // An installed printer is pre-checked when any configured printer matches its name,
            // ignoring case, through IsEqual.
            this.printerDevices.ForEach(
                x =>
                    {
                        this.PrinterItems.Add(new PrinterItem
                                                  {
                                                      Name = x.Name.ToUpper(),
                                                      IsSelected =
                                                          this.Configuration.Printers.Any(
                                                              y => y.IsEqual(x.Name))
                                                  });
                    });
            // A configured printer with no installed counterpart stays listed, checked and marked
            // unavailable, so the user can still deselect it.
            foreach (var printer in this.Configuration.Printers)
            {
                if (this.PrinterItems.All(x => !printer.IsEqual(x.Name)))
                {
                    this.PrinterItems.Add(new PrinterItem
                                              {
                                                  Name = printer.DeviceId.ToUpper(),
                                                  IsSelected = true,
                                                  IsAvailable = false
                                              });
                }
            }

            // Runs last because it reads Configuration.Papers and the repository.
            this.InitializeLists();
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        /// <summary>
        /// A duplicate is ignored by the case-sensitive Contains, and nothing is added while
        /// PaperGroups is null; the change notification is raised either way.
        /// </summary>
        internal void AddPaperGroup(string newItem)
        {
            if (this.PaperGroups != null && !this.PaperGroups.Contains(newItem))
            {
                this.PaperGroups.Add(newItem);
            }

            this.RaisePropertyChanged(() => this.PaperGroups);
        }

        /// <summary>
        /// A new paper gets a fresh Id and is the default only when it is the first paper. It is
        /// added to both collections so the item source keeps matching Papers.
        /// </summary>
        internal void NewPaper()
        {
            var paper = new Paper
                            {
                                DisplayName = "Neues Papier",
                                Id = Guid.NewGuid(),
                                Default = this.Configuration.Papers.Count == 0
                            };
            this.Configuration.Papers.Add(paper);
            this.Configuration.PapersItemSource.Add(paper);

            this.RaisePropertyChanged(() => this.Configuration.Papers);
            this.RaisePropertyChanged(() => this.Configuration.PapersItemSource);
        }

        /// <summary>
        /// A paper not in Papers is ignored. Otherwise it is removed from both collections, and no
        /// other paper takes over its Default flag.
        /// </summary>
        internal void RemovePaper(Paper selectedPaper)
        {
            if (!this.Configuration.Papers.Contains(selectedPaper))
            {
                return;
            }

            this.Configuration.Papers.Remove(selectedPaper);
            this.Configuration.PapersItemSource.Remove(selectedPaper);

            this.RaisePropertyChanged(() => this.Configuration.Papers);
            this.RaisePropertyChanged(() => this.Configuration.PapersItemSource);
        }

        /// <summary>
        /// Syncs Configuration.Printers with a toggled checkbox item. It returns false for a null
        /// item or an uninstalled printer, and true otherwise, including when nothing had to
        /// change.
        /// </summary>
        internal bool SelectPrinter(PrinterItem printer)
        {
            if (printer == null)
            {
                return false;
            }

            // A printer is added only when its item is checked and no configured printer matches
            // it yet.
            if (printer.IsSelected && this.Configuration.Printers.All(x => !x.IsEqual(printer.Name)))
            {
                // The comparison ignores case because item names are upper-cased; SingleOrDefault
                // throws if two installed names differ only in case.
                var printerDevice =
                    this.printerDevices.SingleOrDefault(
                        x => string.Equals(x.Name, printer.Name, StringComparison.InvariantCultureIgnoreCase));
                if (printerDevice == null)
                {
                    System.Windows.MessageBox.Show(
                        Resources.MessageBoxTextPrinterNotAvailable,
                        Resources.MessageBoxTitlePrinterNotAvailable,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Asterisk);
                    // Unchecks the item so the list agrees with the configuration, which stays
                    // unchanged.
                    printer.IsSelected = false;                    
                    return false;
                }

                // DeviceId takes the upper-cased item name.
                var newPrinter = new Printer
                                     {
                                         DeviceId = printer.Name,
                                         Priority = this.Configuration.Printers.Count,
                                         Trays = new List<PrinterTray>()
                                     };

                // Trays are copied from the installed device, with margins written in the
                // invariant culture so a fractional margin always uses a dot, whatever the UI
                // culture.
                printerDevice.Trays.ForEach(
                    x =>
                    newPrinter.Trays.Add(
                        new PrinterTray
                            {
                                Id = x.Id,
                                Name = x.Name,
                                LeftMargin = x.LeftMargin.ToString(CultureInfo.InvariantCulture),
                                TopMargin = x.TopMargin.ToString(CultureInfo.InvariantCulture)
                            }));

                // The new printer takes the next priority, after all configured printers.
                this.Configuration.Printers.Add(newPrinter);
                this.RaisePropertyChanged(() => this.Configuration.Printers);
                this.RaisePropertyChanged(() => this.IsPrinterConfigurationAvailable);
            }
            else if (!printer.IsSelected && this.Configuration.Printers.Any(x => x.IsEqual(printer.Name)))
            {
                
                // Runs when the item was unchecked and the printer is configured. The later loop
                // closes the gap: removing priority 1 from 0, 1, 2 leaves 0, 1.
                var printerToRemove = this.Configuration.Printers.SingleOrDefault(x => x.IsEqual(printer.Name));

                if (printerToRemove == null)
                {
                    return false;
                }

                this.Configuration.Printers.Remove(printerToRemove);
                for (int i = 0; i < this.Configuration.Printers.Count; i++)
                {
                    this.Configuration.Printers[i].Priority = i;
                }

                this.RaisePropertyChanged(() => this.Configuration.Printers);
                this.RaisePropertyChanged(() => this.IsPrinterConfigurationAvailable);
            }

            return true;
        }

        /// <summary>
        /// Moves printer to dropPrinter's position and shifts the printers in between by one. With
        /// A, B, C, D at 0..3, dropping A onto C gives B, C, A, D; dropping D onto B gives A, D, B,
        /// C. This relies on each priority equalling its index.
        /// </summary>
        internal void ChangePrinterPriority(Printer printer, Printer dropPrinter)
        {
            int from = Configuration.Printers.IndexOf(printer);
            int to = Configuration.Printers.IndexOf(dropPrinter);

            // IndexOf gives -1 for a printer not in the list, so such drops are ignored.
            if (from < 0 || from >= Configuration.Printers.Count)
            {
                return;
            }

            if (to < 0 || to >= Configuration.Printers.Count)
            {
                return;
            }

            if (from == to)
            {
                return;
            }

            Configuration.Printers[from].Priority = to;

            if (from < to)
            {
                for (int i = from + 1; i <= to; i++)
                {
                    Configuration.Printers[i].Priority -= 1;
                }
            }
            else if (from > to)
            {
                for (int i = to; i < from; i++)
                {
                    Configuration.Printers[i].Priority += 1;
                }
            }

            // The collection is replaced by a newly sorted one rather than reordered in place, and
            // the change is announced through the Configuration property.
            Configuration.Printers = new ObservableCollection<Printer>(Configuration.Printers.OrderBy(f => f.Priority));

            this.RaisePropertyChanged(() => this.Configuration);
        }

        /// <summary>
        /// Each lookup starts with an empty entry keyed by its default value, which stands for no
        /// selection.
        /// </summary>
        private void InitializeLists()
        {
            this.OrganizationUnits = new Dictionary<Guid, string>
                                         {
                                             // Item leer
                                             { Guid.Empty, string.Empty }
                                         };
            // Only units for which CanCurrentUseThis is true are listed. ToDictionary throws on
            // duplicate Ids, and Add throws if a unit's Id is Guid.Empty.
            this.repositoryProxy.GetAllOrganizationUnits(false).Where(x => x.CanCurrentUseThis()).ToDictionary(
                y => y.Id,
                y => y.Title).ToList().ForEach(z => this.OrganizationUnits.Add(z.Key, z.Value));

            this.Languages = new Dictionary<int, string>
                                 {
                                     {
                                         // Item leer
                                         0, string.Empty
                                     }
                                 };
            // Document languages are taken in Sort order and keyed by LCID, and each is labelled
            // with its parent culture's display name, so a regional culture shows under its
            // neutral language. Add throws on a repeated LCID or an LCID of 0.
            this.repositoryProxy.Languages.Where(x => x.IsDocumentLanguage).OrderBy(t => t.Sort).ToList().ForEach(
                x => this.Languages.Add(x.LCID, x.GetCultureInfo().Parent.DisplayName));

            this.PaperFormats = new Dictionary<PageFormats, string>
                                    {
                                        // Item leer
                                        { default(PageFormats), string.Empty }
                                    };

            // Format names are sorted alphabetically and the name Undefined is left out; each key
            // is parsed from its name, and the name is also the display text.
            Enum.GetNames(typeof(PageFormats)).OrderBy(t => t).ToList().ForEach(
                t =>
                    {
                        if (t != "Undefined")
                        {
                            this.PaperFormats.Add((PageFormats)Enum.Parse(typeof(PageFormats), t), t);
                        }
                    });

            this.PaperOrientations = new Dictionary<PageOrientations, string>
                                         {
                                             { PageOrientations.Undefined, string.Empty },
                                             { PageOrientations.Portrait, Resources.PageOrientationPortrait },
                                             { PageOrientations.Landscape, Resources.PageOrientationLandscape }
                                         };

            // Paper groups are the distinct non-blank Name values of the existing papers, after a
            // leading empty entry.
            this.PaperGroups = new List<string> { string.Empty };
            this.Configuration.Papers.ToList().ForEach(
                x =>
                    {
                        if (!string.IsNullOrWhiteSpace(x.Name) && !this.PaperGroups.Contains(x.Name))
                        {
                            this.PaperGroups.Add(x.Name);
                        }
                    });

            // The item source is rebuilt with a blank Paper first, so it always holds Papers.Count
            // + 1 entries; NewPaper and RemovePaper keep it in step.
            this.Configuration.PapersItemSource = new ObservableCollection<Paper> { new Paper() };
            this.Configuration.PapersItemSource.AddRange(this.Configuration.Papers);
        }
    }
}
