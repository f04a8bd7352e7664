/*
 * Lets the user rank the available printers and saves that ranking to the application settings.
 * Assigning Printers applies saved "name|priority" entries, sorts by priority and renumbers from
 * 0, so the up and down commands can swap a printer with its direct neighbour. OK writes the order
 * back and saves; OK and Cancel close the dialog through DialogResult.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using Microsoft.Win32;
using JalneTro.Core.DialogService;
using JalneTro.Core.Print;
using JalneTro.Core.Settings;
using JalneTro.OutputManagement.Print.View;
using Microsoft.Practices.Prism.Commands;

namespace JalneTro.OutputManagement.Print.ViewModel
{
	[Serializable]
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class UserConfigViewModel : NotificationObject, IDialogViewModel, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// Set while the up and down commands reassign Printers, so saved entries don't undo the
		/// move just made.
		/// </summary>
		private bool suppressPrioLoading;

		private ObservableCollection<PrinterDevice> printers;
		public ObservableCollection<PrinterDevice> Printers
		{
			get => printers;
            set
            {
	            if (printers != value)
	            {
		            // An entry "OFFICE|2" gives a printer named "Office" priority 2, matching
		            // case-insensitively; printers without an entry keep their current Priority.
		            if (!suppressPrioLoading && JalneTroSettingsProvider<JalneTroSettings>.Settings.PrinterPriority != null)
		            {
			            foreach (var setting in JalneTroSettingsProvider<JalneTroSettings>.Settings.PrinterPriority)
			            {
				            var printerDevice =
					            value.FirstOrDefault(t =>
						            setting.ToUpperInvariant().StartsWith(t.Name.ToUpperInvariant() + "|"));
				            if (printerDevice != null)
					            printerDevice.Priority =
						            Convert.ToInt32(setting.Substring(setting.IndexOf("|", StringComparison.Ordinal) +
						                                              1));
			            }
		            }

		            // OrderBy is stable, so ties keep their incoming order; renumbering then turns
		            // priorities 5,2,2 into 0,1,2.
		            printers = new ObservableCollection<PrinterDevice>(value.OrderBy(t => t.Priority));
		            var i = 0;
		            printers.ToList().ForEach(t => t.Priority = i++);

		            RaisePropertyChanged(() => Printers);
		            // Only fills an empty selection, so reordering the same instances keeps the
		            // current choice.
		            if (SelectedPrinter == null) SelectedPrinter = printers.FirstOrDefault();
	            }
            }
		}

		private PrinterDevice selectedPrinter;
		public PrinterDevice SelectedPrinter
		{
			get => selectedPrinter;
            set
            {
	            if (selectedPrinter != value)
	            {
		            selectedPrinter = value;
		            RaisePropertyChanged(() => SelectedPrinter);
	            }
            }
		}

		[ImportingConstructor]
		public UserConfigViewModel([Import] IDialogService dialogService)
		{
			// Registers the dialog view for this view model with the dialog service.
			dialogService.RegisterView<UserConfigDialog, UserConfigViewModel>();
		}

		private DelegateCommand okCommand;
		public DelegateCommand OkCommand => okCommand ?? (okCommand = new DelegateCommand(
			(() =>
			{
				// Uses the same "name|priority" form that the Printers setter parses.
				JalneTroSettingsProvider<JalneTroSettings>.Settings.PrinterPriority =
					Printers.Select(t => t.Name + "|" + t.Priority).ToList();
				JalneTroSettingsProvider<JalneTroSettings>.SaveSettings();
				// Reset first because the setter notifies only on a changed value, so a repeated
				// result still notifies.
				DialogResult = null;
				DialogResult = true;
			}),
			() => true));

		private DelegateCommand cancelCommand;
		public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(
			(() =>
			{
				DialogResult = null;
				DialogResult = false;
			}),
			() => true));

		private DelegateCommand upCommand;
		public DelegateCommand UpCommand => upCommand ?? (upCommand = new DelegateCommand(
			(() =>
			{
				// Priorities are contiguous, so this is the neighbour one step up; the top printer
				// has none and stays put.
				var above = Printers.FirstOrDefault(t => t.Priority == SelectedPrinter.Priority - 1);
				if (above != null)
				{
					above.Priority++;
					SelectedPrinter.Priority--;
				}

				suppressPrioLoading = true;
				// A new collection differs from the current one, so the setter re-sorts, renumbers
				// and notifies.
				Printers = new ObservableCollection<PrinterDevice>(Printers.OrderBy(t => t.Priority));
				suppressPrioLoading = false;
			}),
			() => SelectedPrinter != null));

		private DelegateCommand downCommand;
		public DelegateCommand DownCommand => downCommand ?? (downCommand = new DelegateCommand(
			(() =>
			{
				// Mirrors the up command; the last printer has no neighbour below.
				var below = Printers.FirstOrDefault(t => t.Priority == SelectedPrinter.Priority + 1);
				if (below != null)
				{
					below.Priority--;
					SelectedPrinter.Priority++;
				}

				suppressPrioLoading = true;
				Printers = new ObservableCollection<PrinterDevice>(Printers.OrderBy(t => t.Priority));
				suppressPrioLoading = false;
			}),
			() => SelectedPrinter != null));

		private bool? dialogResult;
		public bool? DialogResult
        {
            get => dialogResult;
            set
            {
                if (dialogResult != value)
                {
                    dialogResult = value;
                    RaisePropertyChanged(() => DialogResult);
                }
            }
        }

		public void OnImportsSatisfied()
		{
		}

		public bool CanClose() => true;
        public void Close()
        {}
	}
}
