using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.AddressCover.View;
using JalneTro.Core.DialogService;
using JalneTro.Core.Repository;
using JalneTro.Shared.Contact;

namespace JalneTro.AddressCover.ViewModel
{
	/// <summary>
	/// The address cover dialog: one label per recipient, the selected ones get a cover, made from the
	/// chosen address cover template. A label's selection is kept on its contact.
	/// </summary>
	public class AddressCoverDlgViewModel : NotificationObject, IDialogViewModel
	{
		private readonly int lcid;
		private readonly bool isDesignMode;
		private AddressCoverTemplateItem selectedAddressCoverTemplate;
		private LabelViewModel lastSelectedLabel;

		public ObservableCollection<LabelViewModel> Labels { get; }

		public List<AddressCoverTemplateItem> AddressCoverTemplates { get; }

		public bool ShowTemplateSelection { get; }

		public AddressCoverTemplateItem SelectedAddressCoverTemplate
		{
			get { return selectedAddressCoverTemplate; }
			set
			{
				if (value == selectedAddressCoverTemplate)
					return;

				selectedAddressCoverTemplate = value;

				// The previews follow the RecipientPreview of the chosen template's configuration.
				AddressCoverModule.InitializeLabelPreviews(Labels.Select(x => x.Contact), selectedAddressCoverTemplate?.Configuration, lcid, isDesignMode);
				foreach (var label in Labels)
					label.UpdateText();

				RaisePropertyChanged(() => SelectedAddressCoverTemplate);
			}
		}

		public AddressCoverDlgViewModel(
			IDialogService dialogService,
			IRepositoryProxy repositoryProxy,
			int lcid,
			List<ContactItem> contactItems,
			List<AddressCoverTemplateItem> addressCoverTemplates,
			XElement salutationsConfig,
			XElement shippingMethodsConfig,
			bool showTemplateSelection = false,
			bool isDesignMode = false)
		{
			dialogService.RegisterView<AddressCoverDlgView, AddressCoverDlgViewModel>();

			this.lcid = lcid;
			this.isDesignMode = isDesignMode;
			ShowTemplateSelection = showTemplateSelection;

			// Contacts selected in the document start selected.
			Labels = new ObservableCollection<LabelViewModel>(contactItems.Select(x => new LabelViewModel(this) { Contact = x, Selected = x.Selected }));

			AddressCoverTemplates = addressCoverTemplates;
			SelectedAddressCoverTemplate = addressCoverTemplates?.FirstOrDefault();
		}

		public bool CanClose()
		{
			return true;
		}

		public void Close()
		{
		}

		/// <summary>
		/// Selects only this label.
		/// </summary>
		public void SelectLabel(LabelViewModel label, bool selectContactFromList = true)
		{
			foreach (var other in Labels)
				other.Selected = other == label;

			lastSelectedLabel = label;
		}

		/// <summary>
		/// Adds the label to the selection or takes it out.
		/// </summary>
		public void AddSelectedContactListItem(LabelViewModel label)
		{
			label.Selected = !label.Selected;
			lastSelectedLabel = label;
		}

		/// <summary>
		/// Adds the labels from the last selected one to this one to the selection.
		/// </summary>
		public void AddSelectedContactListItems(LabelViewModel label)
		{
			var endIndex = Labels.IndexOf(label);
			var startIndex = lastSelectedLabel == null ? -1 : Labels.IndexOf(lastSelectedLabel);
			if (startIndex < 0)
			{
				SelectLabel(label);
				return;
			}

			for (var index = System.Math.Min(startIndex, endIndex); index <= System.Math.Max(startIndex, endIndex); index++)
				Labels[index].Selected = true;
		}
	}
}
