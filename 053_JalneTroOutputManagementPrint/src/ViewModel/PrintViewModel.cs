/*
 * Mirrors a PrintDefinition into bindable dialog properties and writes each user edit back into
 * it. The constructor registers the dialog view and fills the duplex and multi-page choice lists.
 * Callers then assign Printers and, after that, Definition, whose setter loads every value and
 * picks a printer. Choosing a printer rebuilds the tray list and one main and one first-page tray
 * per section, then raises SectionsChanged. Toggling the logo, draft, signature, stamp or campaign
 * flag writes it and swaps in a regenerated definition. OkCommand copies everything back, resolves
 * each section's trays and margins, and sets DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Printing;
using System.Windows;
using JalneTro.Core.DialogService;
using JalneTro.Core.Print;
using JalneTro.OutputManagement.Print.Resources;
using JalneTro.OutputManagement.Print.View;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Practices.ServiceLocation;

namespace JalneTro.OutputManagement.Print.ViewModel
{
    /// <summary>
    /// With a NonShared MEF creation policy, each import receives its own instance, so no selection
    /// state is shared between two print dialogs.
    /// </summary>
    [Serializable]
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PrintViewModel : NotificationObject, IDialogViewModel, IPartImportsSatisfiedNotification
    {
        #region Fields

        /// <summary>
        /// Used twice: to pair PrintDialog with this view-model type in the constructor, and to
        /// open the user configuration dialog from UserConfigCommand.
        /// </summary>
        private readonly IDialogService dialogService;
        private Window dialog;
        /// <summary>
        /// Null until Definition is first assigned. Most setters check Definition for null, so
        /// values set before that only change the backing field and are never written anywhere.
        /// </summary>
        private PrintDefinition definition;
        private ObservableCollection<string> duplexItems;
        private string selectedDuplex;
        private ObservableCollection<string> multiPageItems;
        private string selectedMultiPage;
        private int copies;
        private int selectedPrintRangeOfPages;
        private string pages;
        private bool isMultiLetter;
        private bool isSaveMode;

        private ObservableCollection<PrinterDevice> printers;
        private PrinterDevice selectedPrinter;

        private ObservableCollection<Tray> trays;
        /// <summary>
        /// Kept parallel to definition.Sections: entry x holds the main tray and entry x of
        /// SelectedFirstTrays holds the first-page tray of section x. OkCommand reads all three by
        /// that same index.
        /// </summary>
        private ObservableCollection<Tray> selectedTrays;
        private ObservableCollection<Tray> selectedFirstTrays;

        private ObservableCollection<string> sectionNames;

        private bool isLogoOn;
        private bool isDraftMode;
        private bool isVectorSignature;
        private bool isStamp;
        private bool isCampaign;

        /// <summary>
        /// The visibility flags are only loaded from the definition and are never written back into
        /// it.
        /// </summary>
        private bool isLogoOnVisible;
        private bool isDraftModeVisible;
        private bool isVectorSignatureVisible;
        private bool isStampVisible;
        private bool isCampaignVisible;

        #endregion

        #region Constructors

        [ImportingConstructor]
        public PrintViewModel([Import] IDialogService dialogService)
        {
            this.dialogService = dialogService;
            this.dialogService.RegisterView<PrintDialog, PrintViewModel>();

            // Takes the System.Printing Duplexing names and drops Unknown, so Unknown is never
            // offered. The Definition setter also skips an Unknown duplex for the same reason.
            List<string> duplexItemsList = Enum.GetNames(typeof(Duplexing)).ToList();
            duplexItemsList.RemoveAll(t => t == Duplexing.Unknown.ToString());

            // Assigning through the property rather than the field makes its setter pick the first
            // name as SelectedDuplex, because nothing is selected yet. No definition exists at
            // this point, so nothing is written back.
            DuplexItems = new ObservableCollection<string>(duplexItemsList);

            // The same defaulting applies here: the first label in this list becomes
            // SelectedMultiPage.
            MultiPageItems =
                new ObservableCollection<string>
                {
                    Resources.Resources.OnePage,
                    Resources.Resources.TwoPages,
                    Resources.Resources.FourPages,
                    Resources.Resources.SixPages,
                    Resources.Resources.EightPages,
                    Resources.Resources.SixteenPages
                };

            // Set before any Definition exists, so only the field changes and nothing is written
            // back. A later Definition loads its own Copies.
            Copies = 1;
            // The field is already 0, so the setter returns at its equality check and raises no
            // notification. The starting state is range 0 with no Pages text.
            SelectedPrintRangeOfPages = 0;

            // These two instances are created once and afterwards only cleared and refilled. Views
            // bound to them therefore track changes through collection notifications instead of
            // through property changes.
            SelectedTrays = new ObservableCollection<Tray>();
            SelectedFirstTrays = new ObservableCollection<Tray>();
        }

        public void OnImportsSatisfied()
        {
        }

        #endregion

        /// <summary>
        /// Raised at the end of every printer change, after Trays, SelectedTrays and
        /// SelectedFirstTrays have been rebuilt for the current sections.
        /// </summary>
        public event EventHandler SectionsChanged;

        /// <summary>
        /// Passed to the dialog service when UserConfigCommand opens the nested dialog. It raises
        /// no change notification.
        /// </summary>
        public Window Dialog
        {
            get { return this.dialog; }
            set { this.dialog = value; }
        }

        #region Properties

        #region Sections

        /// <summary>
        /// Setting this pulls every dialog value out of the definition. Printers must already be
        /// assigned and non-empty; the one matching PrinterName is chosen, else the first, because
        /// SelectedPrinter reads the chosen device's Name and Trays.
        /// </summary>
        public PrintDefinition Definition 
        {
            get { return this.definition; }
            set
            {
                // The field must be assigned before SelectedPrinter, because the printer setter
                // reads this definition's Sections and writes PrinterName into it. For example, if
                // PrinterName matches none of the Printers, the first printer is chosen and its
                // Name overwrites definition.PrinterName.
                this.definition = value;

                this.SelectedPrinter =
                    this.Printers.FirstOrDefault(t => t.IsEqual(this.definition.PrinterName)) ??
                    this.Printers.FirstOrDefault();

                // An Unknown duplex keeps the current selection. The definition then stays Unknown
                // until OkCommand writes the parsed selection.
                if (definition.Duplex != Duplexing.Unknown)
                    this.SelectedDuplex = definition.Duplex.ToString();
                // A null MultiPage keeps the current selection. Because the selection does not
                // change, the setter writes nothing back either.
                this.SelectedMultiPage = definition.MultiPage ?? this.SelectedMultiPage;
                // From here on, each setter that sees a changed value also writes it into this
                // same definition. Equal values stop at the setter's equality check.
                this.Copies = definition.Copies;
                this.IsMultiLetter = definition.MultiLetter;
                // In the flag assignments that follow, any flag whose value changes calls
                // RegenerateDefinition and assigns Definition again. That runs a complete nested
                // load before this one finishes.
                this.IsSaveMode = definition.SaveMode;

                // IsLogoOn
                this.IsLogoOn = definition.Logo.HasValue && definition.Logo.Value;

                // IsDraftMode
                this.IsDraftMode = definition.Draft.HasValue && definition.Draft.Value;
                
                // IsVectorSignature
                this.IsVectorSignature = definition.VectorSignature.HasValue && definition.VectorSignature.Value;

                // IsStamp
                this.IsStamp = definition.Fax.HasValue && definition.Fax.Value;

                // IsCampaign
                this.IsCampaign = definition.Campaign.HasValue && definition.Campaign.Value;

                // IsLogoOnVisible
                this.IsLogoOnVisible = definition.IsLogoVisible;

                // IsDraftModeVisible
                this.IsDraftModeVisible = definition.IsDraftVisible;

                // IsVectorSignatureVisible
                this.IsVectorSignatureVisible = definition.IsVectorSignatureVisible;

                // IsStampVisible
                this.IsStampVisible = definition.IsFaxVisible;

                // IsCampaignVisible
                this.IsCampaignVisible = definition.IsCampaignVisible;

                // The range is assigned before Pages so that the Pages text decides the final
                // range. For example, with range 0 and Pages "2-4", the Pages setter switches the
                // range to 1 and writes 1 back to the definition.
                this.SelectedPrintRangeOfPages = definition.PrintRangeOfPages;
                this.Pages = definition.Pages;

                // Section names are built in Sections order, so index x here matches index x in
                // SelectedTrays and SelectedFirstTrays.
                this.SectionNames =
                    new ObservableCollection<string>(this.definition.Sections.Select(t => t.SectionName));

                // The notification is raised last, after every dependent property has been
                // updated. It fires even when the same instance is assigned again, because this
                // setter has no equality check.
                this.RaisePropertyChanged(() => this.Definition);
            }
        }

        #region Duplex

        public ObservableCollection<string> DuplexItems
        {
            get { return duplexItems; }
            set
            {
                if (this.duplexItems == value)
                    return;

                this.duplexItems = value;
                this.RaisePropertyChanged(() => this.DuplexItems);

                // A default is chosen only when nothing is selected. A new list does not check
                // whether the current selection is still in it.
                if (this.SelectedDuplex == null)
                    this.SelectedDuplex = this.duplexItems.FirstOrDefault();
            }
        }

        public string SelectedDuplex
        {
            get { return this.selectedDuplex; }
            set
            {
                if (this.selectedDuplex == value)
                    return;

                this.selectedDuplex = value;
                this.RaisePropertyChanged(() => this.SelectedDuplex);

                if (this.Definition != null)
                {
                    Duplexing duplexing;
                    // An unparsable or null value is stored as OneSided instead of leaving the old
                    // duplex in place.
                    this.Definition.Duplex = Enum.TryParse(value, out duplexing) ? duplexing : Duplexing.OneSided;
                }
            }
        }

        #endregion

        #region MultiPage

        public ObservableCollection<string> MultiPageItems
        {
            get { return this.multiPageItems; }
            set
            {
                if (this.multiPageItems == value)
                    return;

                this.multiPageItems = value;
                this.RaisePropertyChanged(() => this.MultiPageItems);

                if (this.SelectedMultiPage == null)
                    this.SelectedMultiPage = this.multiPageItems.FirstOrDefault();
            }
        }

        public string SelectedMultiPage
        {
            get { return this.selectedMultiPage; }
            set
            {
                if (this.selectedMultiPage == value)
                    return;

                this.selectedMultiPage = value;
                this.RaisePropertyChanged(() => this.SelectedMultiPage);

                if (this.Definition != null)
                    this.Definition.MultiPage = value;
            }
        }

        #endregion

        #region Copies

        public int Copies
        {
            get { return this.copies; }
            set
            {
                if (this.copies == value)
                    return;

                this.copies = value;
                this.RaisePropertyChanged(() => this.Copies);

                // The value is passed through without a range check, so 0 or a negative count
                // reaches the definition unchanged.
                if (this.Definition != null)
                    this.Definition.Copies = value;
            }
        }

        #endregion
        #region Print Range of Pages
        public int SelectedPrintRangeOfPages
        {
            get { return this.selectedPrintRangeOfPages; }
            set
            {
                if (value == selectedPrintRangeOfPages)
                {
                    return;
                }
                this.selectedPrintRangeOfPages = value;
                this.RaisePropertyChanged(() => this.SelectedPrintRangeOfPages);

                // Switching to range 0 clears Pages. The nested Pages setter then sees blank text
                // with the range already 0, so it does not set the range again, and no loop
                // occurs.
                if (selectedPrintRangeOfPages == 0 && !string.IsNullOrWhiteSpace(this.Pages))
                {
                    this.Pages = "";
                }

                if (this.Definition != null)
                    this.Definition.PrintRangeOfPages = value;
            }
        }

        public string Pages
        {
            get { return this.pages; }
            set
            {
                if (value == pages)
                {
                    return;
                }
                this.pages = value;
                this.RaisePropertyChanged(() => this.Pages);

                // Pages text and range are kept consistent. Blank text forces range 0 and any text
                // forces range 1. For example, typing "1-3" while the range is 0 sets the range to
                // 1, and only after that writes Pages into the definition.
                if (string.IsNullOrWhiteSpace(this.pages) && SelectedPrintRangeOfPages != 0)
                {
                    SelectedPrintRangeOfPages = 0;

                }

                if (!string.IsNullOrWhiteSpace(this.pages) && SelectedPrintRangeOfPages != 1)
                {
                    SelectedPrintRangeOfPages = 1;
                }

                if (this.Definition != null)
                    this.Definition.Pages = value;
            }
        }
        #endregion
        #region MultiLetter

        public bool IsMultiLetter
        {
            get { return this.isMultiLetter; }
            set
            {
                if (this.isMultiLetter == value)
                    return;

                this.isMultiLetter = value;
                this.RaisePropertyChanged(() => this.IsMultiLetter);

                if (this.Definition != null)
                    this.Definition.MultiLetter = value;
            }
        }

        /// <summary>
        /// This is an auto-property with no change notification, so a value set after the view has
        /// bound to it is not shown.
        /// </summary>
        public bool IsMultiLetterEnabled { get; set; }

        #endregion

        #region SaveMode

        public bool IsSaveMode
        {
            get { return this.isSaveMode; }
            set
            {
                if (this.isSaveMode == value)
                    return;

                this.isSaveMode = value;
                this.RaisePropertyChanged(() => this.IsSaveMode);

                if (this.Definition != null)
                    this.Definition.SaveMode = value;
            }
        }

        #endregion

        #endregion

        #region Printer

        public ObservableCollection<PrinterDevice> Printers
        {
            get { return this.printers; }
            set
            {
                // Replacing the list does not reselect a printer. SelectedPrinter changes only
                // through Definition or through the view.
                if (this.printers == value)
                    return;

                this.printers = value;
                this.RaisePropertyChanged(() => this.Printers);
            }
        }

        public PrinterDevice SelectedPrinter
        {
            get { return this.selectedPrinter; }
            set
            {
                // There is no equality check, so choosing the same printer again still rebuilds
                // the trays. That resets every section's choice to the tray ids stored in the
                // definition.
                this.selectedPrinter = value;

                if (this.Definition != null)
                    this.Definition.PrinterName = this.selectedPrinter.Name;

                // A new collection is created for each printer and filled from that printer's
                // Trays.
                this.Trays = new ObservableCollection<Tray>(this.selectedPrinter.Trays);

                // The collections are cleared and refilled rather than replaced, so the instances
                // bound by the view stay the same.
                this.SelectedTrays.Clear();
                this.SelectedFirstTrays.Clear();

                // This reads the definition field directly, so a definition must be assigned
                // before any printer is selected.
                foreach (var section in this.definition.Sections)
                {
                    // Each section gets the tray whose Id matches its stored id, or else the
                    // printer's first tray. The first-page tray is resolved the same way.
                    this.SelectedTrays.Add(this.Trays.FirstOrDefault(t => t.Id == section.Tray) ??
                                           this.Trays.FirstOrDefault());
                    this.SelectedFirstTrays.Add(this.Trays.FirstOrDefault(t => t.Id == section.FirstTray) ??
                                                this.Trays.FirstOrDefault());
                }

                this.RaisePropertyChanged(() => this.SelectedPrinter);

                if (this.SectionsChanged != null)
                    this.SectionsChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Tray

        public ObservableCollection<Tray> Trays
        {
            get { return this.trays; }
            set
            {
                if (this.trays == value)
                    return;

                this.trays = value;
                this.RaisePropertyChanged(() => this.Trays);
            }
        }

        public ObservableCollection<Tray> SelectedTrays
        {
            get { return this.selectedTrays; }
            set
            {
                if (this.selectedTrays == value)
                    return;

                this.selectedTrays = value;
                this.RaisePropertyChanged(() => this.SelectedTrays);
            }
        }

        public ObservableCollection<Tray> SelectedFirstTrays
        {
            get { return this.selectedFirstTrays; }
            set
            {
                if (this.selectedFirstTrays == value)
                    return;

                this.selectedFirstTrays = value;
                this.RaisePropertyChanged(() => this.SelectedFirstTrays);
            }
        }

        public ObservableCollection<string> SectionNames
        {
            get { return this.sectionNames; }
            set
            {
                if (this.sectionNames == value)
                    return;

                this.sectionNames = value;
                this.RaisePropertyChanged(() => this.SectionNames);
            }
        }

        #endregion

        #region IsLogoOn

        public bool IsLogoOn
        {
            get { return this.isLogoOn; }
            set
            {
                if (this.isLogoOn == value)
                    return;

                this.isLogoOn = value;
                this.RaisePropertyChanged(() => this.IsLogoOn);

                if (this.Definition == null)
                    return;

                this.Definition.Logo = value;
                // Reassigning Definition reruns its whole setter with the regenerated definition.
                // That reloads every property and reselects the printer, which raises
                // SectionsChanged again.
                this.Definition = this.Definition.RegenerateDefinition();
            }
        }

        #endregion

        #region IsDraftMode

        public bool IsDraftMode
        {
            get { return isDraftMode; }
            set
            {
                if (isDraftMode == value)
                    return;

                isDraftMode = value;
                RaisePropertyChanged(() => IsDraftMode);

                // Until a definition exists, only the field changes; no regeneration happens.
                if (Definition == null) return;

                Definition.Draft = value;
                Definition = Definition.RegenerateDefinition();
            }
        }

        #endregion

        #region IsVectorSignature

        public bool IsVectorSignature
        {
            get { return this.isVectorSignature; }
            set
            {
                if (this.isVectorSignature == value)
                    return;

                this.isVectorSignature = value;
                this.RaisePropertyChanged(() => this.IsVectorSignature);

                if (this.Definition == null)
                    return;

                this.Definition.VectorSignature = value;
                this.Definition = this.Definition.RegenerateDefinition();
            }
        }

        #endregion

        #region IsStamp

        public bool IsStamp
        {
            get { return this.isStamp; }
            set
            {
                if (this.isStamp == value)
                    return;

                this.isStamp = value;
                this.RaisePropertyChanged(() => this.IsStamp);

                if (this.Definition == null)
                    return;

                // The stamp option is stored in the definition's Fax flag, and the Definition
                // setter reads it from there.
                this.Definition.Fax = value;
                this.Definition = this.Definition.RegenerateDefinition();
            }
        }

        #endregion

        #region IsCampaign

        public bool IsCampaign
        {
            get { return this.isCampaign; }
            set
            {
                if (this.isCampaign == value)
                    return;

                this.isCampaign = value;
                this.RaisePropertyChanged(() => this.IsCampaign);

                if (this.Definition == null)
                    return;

                this.Definition.Campaign = value;
                // Campaign follows the same write-then-regenerate order as the other option flags.
                // The flag is written first, so the regenerated definition is built from the new
                // value.
                this.Definition = this.Definition.RegenerateDefinition();
            }
        }

        #endregion

        #region IsLogoOnVisible

        public bool IsLogoOnVisible
        {
            get { return this.isLogoOnVisible; }
            set
            {
                if (this.isLogoOnVisible == value)
                    return;

                this.isLogoOnVisible = value;
                this.RaisePropertyChanged(() => this.IsLogoOnVisible);
            }
        }

        #endregion

        #region IsDraftModeVisible

        public bool IsDraftModeVisible
        {
            get { return this.isDraftModeVisible; }
            set
            {
                if (this.isDraftModeVisible == value)
                    return;

                this.isDraftModeVisible = value;
                this.RaisePropertyChanged(() => this.IsDraftModeVisible);
            }
        }

        #endregion

        #region IsVectorSignatureVisible

        public bool IsVectorSignatureVisible
        {
            get { return this.isVectorSignatureVisible; }
            set
            {
                if (this.isVectorSignatureVisible == value)
                    return;

                this.isVectorSignatureVisible = value;
                this.RaisePropertyChanged(() => this.IsVectorSignatureVisible);
            }
        }

        #endregion

        #region IsStampVisible

        public bool IsStampVisible
        {
            get { return this.isStampVisible; }
            set
            {
                if (this.isStampVisible == value)
                    return;

                this.isStampVisible = value;
                this.RaisePropertyChanged(() => this.IsStampVisible);
            }
        }

        #endregion

        #region IsCampaignVisible

        public bool IsCampaignVisible
        {
            get { return this.isCampaignVisible; }
            set
            {
                if (this.isCampaignVisible == value)
                    return;

                this.isCampaignVisible = value;
                this.RaisePropertyChanged(() => this.IsCampaignVisible);
            }
        }

        #endregion

        #endregion

        #region Commands

        #region UserConfigCommand

        /// <summary>
        /// Each command is created lazily on first access and then reused. Its can-execute delegate
        /// always returns true.
        /// </summary>
        private DelegateCommand userConfigCommand;

        public DelegateCommand UserConfigCommand
        {
            get
            {
                return userConfigCommand ??
                       (userConfigCommand = new DelegateCommand(
                            () =>
                            {
                                var printerConfigViewModel = ServiceLocator.Current.GetInstance<UserConfigViewModel>();
                                // The same Printers collection instance is handed over, not a
                                // copy, so collection changes made by the configuration dialog are
                                // visible here.
                                printerConfigViewModel.Printers = this.Printers;

                                this.dialogService.ShowDialog(printerConfigViewModel, this.Dialog);
                            },
                            () => true));
            }
        }
        #endregion
        #region OkCommand

        private DelegateCommand okCommand;

        public DelegateCommand OkCommand
        {
            get
            {
                return okCommand ??
                       (okCommand = new DelegateCommand(
                           () =>
                           {
                               // All values are written back again, including ones the load left
                               // untouched, such as an Unknown duplex or a null MultiPage. The
                               // definition therefore reflects exactly what the dialog shows.
                               Duplexing duplexing;
                               this.Definition.Duplex = Enum.TryParse(this.SelectedDuplex, out duplexing) ? duplexing : Duplexing.OneSided;
                               this.Definition.MultiPage = this.SelectedMultiPage;
                               this.Definition.Copies = this.Copies;
                               this.Definition.MultiLetter = this.IsMultiLetter;
                               this.Definition.SaveMode = this.IsSaveMode;
                               this.Definition.Logo = this.IsLogoOn;
                               this.Definition.Draft = this.IsDraftMode;
                               this.Definition.VectorSignature = this.IsVectorSignature;
                               this.Definition.Fax = this.IsStamp;
                               this.Definition.Campaign = this.IsCampaign;
                               this.Definition.PrinterName = this.SelectedPrinter.Name;

                               // This relies on SelectedTrays and SelectedFirstTrays holding one
                               // entry per section, in section order, as SelectedPrinter builds
                               // them.
                               for (var x = 0; x < this.Definition.Sections.Count; x++)
                               {
                                   var section = this.Definition.Sections[x];
                                   section.Tray = this.SelectedTrays[x].Id;
                                   section.FirstTray = this.SelectedFirstTrays[x].Id;

                                   // The flag is true only when the paper and its Logo attribute
                                   // both exist and the attribute text converts to true.
                                   // Convert.ToBoolean accepts "true" or "false" in any case and
                                   // throws FormatException for other text.
                                   var firstPageLogo = section.SelectedPaperFirstPage!=null && section.SelectedPaperFirstPage.Attribute("Logo") != null
                                       && Convert.ToBoolean(section.SelectedPaperFirstPage.Attribute("Logo").Value);
                                   var defaultPageLogo = section.SelectedPaper!=null && section.SelectedPaper.Attribute("Logo") != null
                                       && Convert.ToBoolean(section.SelectedPaper.Attribute("Logo").Value);

                                   // choose first page for margin settings if first page has logo and second page has not
                                   if (firstPageLogo && !defaultPageLogo)
                                   {
                                       // A tray's margins are copied only when both top and left
                                       // are nonzero. For example, a first tray with margins (5,
                                       // 0) is skipped, and the section keeps the margins it
                                       // already had.
                                       if (this.SelectedFirstTrays[x].TopMargin!=0 && this.SelectedFirstTrays[x].LeftMargin!=0)
                                       {
                                           section.TopMargin = this.SelectedFirstTrays[x].TopMargin;
                                           section.LeftMargin = this.SelectedFirstTrays[x].LeftMargin;
                                       }
                                   }
                                   // choose second page for margin settings if second page has logo and first page has not
                                   else if (!firstPageLogo & defaultPageLogo)
                                   {
                                       if (this.SelectedTrays[x].TopMargin != 0 && this.SelectedTrays[x].LeftMargin != 0)
                                       {
                                           section.TopMargin = this.SelectedTrays[x].TopMargin;
                                           section.LeftMargin = this.SelectedTrays[x].LeftMargin;
                                       }
                                   }
                                   else
                                   {
                                       // first try second page
                                       if (this.SelectedTrays[x].TopMargin != 0 && this.SelectedTrays[x].LeftMargin != 0)
                                       {
                                           section.TopMargin = this.SelectedTrays[x].TopMargin;
                                           section.LeftMargin = this.SelectedTrays[x].LeftMargin;
                                       }
                                       // then try first page
                                       else if (this.SelectedFirstTrays[x].TopMargin != 0 && this.SelectedFirstTrays[x].LeftMargin != 0)
                                       {
                                           section.TopMargin = this.SelectedFirstTrays[x].TopMargin;
                                           section.LeftMargin = this.SelectedFirstTrays[x].LeftMargin;
                                       }
                                   }
                               }

                               // Resetting to null first guarantees the value changes, so the
                               // setter raises a notification for true even when the previous
                               // result was already true.
                               this.DialogResult = null;
                               this.DialogResult = true;
                           },
                           () => true));
            }
        }

        #endregion
        #region CancelCommand

        private DelegateCommand cancelCommand;

        public DelegateCommand CancelCommand
        {
            get
            {
                return cancelCommand ??
                       (cancelCommand = new DelegateCommand(
                           () =>
                           {
                               // The same null reset makes a repeated cancel raise a notification
                               // for false.
                               this.DialogResult = null;
                               this.DialogResult = false;
                           },
                           () => true));
            }
        }

        #endregion

        #endregion

        #region Dialog Result

        private bool? dialogResult;

        /// <summary>
        /// The setter's equality check suppresses a notification for a repeated value. That is why
        /// both commands pass through null first.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                if (this.dialogResult == value)
                    return;

                this.dialogResult = value;
                this.RaisePropertyChanged(() => this.DialogResult);
            }
        }

        #endregion

        #region IDialogViewModel

        /// <summary>
        /// Closing is never refused.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }
        #endregion
    }
}
