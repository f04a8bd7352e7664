/*
 * View model for a print dialog that keeps a printer list, the chosen printer, that printer's
 * trays, a tray for the body and a tray for the first page. Assigning Printers picks the first
 * printer when none is chosen. Choosing a printer rebuilds Trays, resets both tray choices and
 * re-evaluates OkCommand. While FirstPageChecked is false, the first-page tray follows the main
 * tray. OK and Cancel report the outcome through DialogResult, which a view can observe through
 * property change notifications.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Core.DialogService;
using JalneTro.Core.Print;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.AddIn.Word.Regulations.ViewModel
{
    /// <summary>
    /// NonShared makes MEF create a new instance for each import, so printer and tray choices are
    /// not shared between dialogs.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Serializable]
    public class PrintDialogViewModel : NotificationObject, IDialogViewModel, IPartImportsSatisfiedNotification
    {
        private ObservableCollection<PrinterDevice> printers;
        private PrinterDevice selectedPrinter;
        private ObservableCollection<Tray> trays;
        private Tray selectedTray;
        private Tray selectedFirstTray;
        private bool firstPageChecked;

        public ObservableCollection<PrinterDevice> Printers
        {
            get
            {
                return printers;
            }
            set
            {
                if (printers != value)
                {
                    this.printers = value;
                    RaisePropertyChanged(() => Printers);

                    // Only an empty selection is filled; a printer already chosen is kept even
                    // when the new list does not contain it.
                    if (SelectedPrinter == null)
                    {
                        SelectedPrinter = printers.FirstOrDefault();
                    }
                }
            }
        }

        public PrinterDevice SelectedPrinter
        {
            get
            {
                return selectedPrinter;
            }
            set
            {
                if (selectedPrinter != value)
                {
                    this.selectedPrinter = value;
                    RaisePropertyChanged(() => SelectedPrinter);
                    // Tray list is rebuilt from the new printer; a null printer leaves it empty.
                    Trays = selectedPrinter != null
                        ? new ObservableCollection<Tray>(selectedPrinter.Trays)
                        : new ObservableCollection<Tray>();

                    // Both choices fall back to the first tray, or to null when the printer has no
                    // trays.
                    SelectedTray = Trays.FirstOrDefault();
                    // The SelectedTray setter has already copied the tray when FirstPageChecked is
                    // false, so this line matters when the box is checked.
                    SelectedFirstTray = Trays.FirstOrDefault();

                    // OK is enabled only while a printer is selected, so the command must re-query
                    // after every change of printer.
                    this.OkCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public ObservableCollection<Tray> Trays
        {
            get
            {
                return trays;
            }
            set
            {
                if (trays != value)
                {
                    this.trays = value;
                    RaisePropertyChanged(() => Trays);
                }
            }
        }

        public Tray SelectedTray
        {
            get
            {
                return selectedTray;
            }
            set
            {
                if (selectedTray != value)
                {
                    this.selectedTray = value;
                    RaisePropertyChanged(() => SelectedTray);

                    // With no separate first page, the first-page tray mirrors this one: choosing
                    // tray B sets both to B.
                    if (!FirstPageChecked)
                    {
                        this.SelectedFirstTray = selectedTray;
                    }
                }
            }
        }

        public Tray SelectedFirstTray
        {
            get
            {
                return selectedFirstTray;
            }
            set
            {
                if (selectedFirstTray != value)
                {
                    this.selectedFirstTray = value;
                    RaisePropertyChanged(() => SelectedFirstTray);
                }
            }
        }

        public bool FirstPageChecked
        {
            get
            {
                return firstPageChecked;
            }
            set
            {
                if (firstPageChecked != value)
                {
                    this.firstPageChecked = value;

                    // Unchecking discards any separate first-page choice and copies the main tray
                    // back; checking keeps the current value as a starting point.
                    if (!firstPageChecked)
                    {
                        SelectedFirstTray = SelectedTray;
                    }

                    RaisePropertyChanged(() => FirstPageChecked);
                }
            }
        }

        private bool? dialogResult;
        public bool? DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                if (dialogResult != value)
                {
                    this.dialogResult = value;
                    RaisePropertyChanged(() => DialogResult);
                }
            }
        }

        private DelegateCommand okCommand;
        private DelegateCommand cancelCommand;

        public DelegateCommand OkCommand
        {
            get
            {
                return okCommand ?? (okCommand = new DelegateCommand(delegate
                {
                    // Clearing to null first makes the next assignment a real change, so
                    // PropertyChanged for DialogResult fires even when an earlier OK already left
                    // it true.
                    DialogResult = null;
                    DialogResult = true;
                }, delegate
                {
                    return SelectedPrinter != null;
                }));
            }
        }

        public DelegateCommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new DelegateCommand(delegate
                {
                    // Same null reset as OK, so a repeated cancel still raises a notification.
                    DialogResult = null;
                    DialogResult = false;
                }, () => true));
            }
        }

        /// <summary>
        /// Closing is never refused, and Close has nothing to release.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        public bool HasEnvelope { get; set; }

        /// <summary>
        /// Called by MEF once imports are satisfied; no setup is done here.
        /// </summary>
        public void OnImportsSatisfied()
        {
        }
    }

    public enum EmptyPageMode { None, Left, Right }
}
