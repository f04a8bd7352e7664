/*
 * Presents one contact as a bindable label whose Text is the contact's preview or a generated
 * address block, and copies selection onto the contact. Selection requests go to the owning dialog
 * view model.
 */
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;

namespace JalneTro.AddressCover.ViewModel
{
	public class LabelViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
	{
		private ContactItem contact;
		private string text;
		private bool selected;

		public ContactItem Contact
		{
			get { return contact; }
			set
			{
				if (value == contact)
					return;
				contact = value;
				// Text is refreshed first, so it is already current when listeners hear that
				// Contact changed.
				UpdateText();
				RaisePropertyChanged(() => Contact);
			}
		}

		public string Text
		{
			get { return text; }
			set
			{
				if (value == text)
					return;
				text = value;
				RaisePropertyChanged(() => Text);
			}
		}

		public bool Selected
		{
			get { return selected; }
			set
			{
				if (value == selected)
					return;
				selected = value;
				// Contact must be set before Selected changes.
				Contact.Selected = value;
				RaisePropertyChanged(() => Selected);
			}
		}

		private readonly AddressCoverDlgViewModel dlgViewModel;

		private readonly AddressBlockGenerator converterContactLabel = new AddressBlockGenerator();

		public LabelViewModel(AddressCoverDlgViewModel dlgViewModel)
		{
			this.dlgViewModel = dlgViewModel;
		}

		/// <summary>
		/// Leaves dlgViewModel null, so the select methods below do nothing.
		/// </summary>
		protected LabelViewModel()
		{
		}

		internal void Select(bool selectContactFromList = true)
		{
			if (dlgViewModel == null)
				return;

			dlgViewModel.SelectLabel(this, selectContactFromList);
		}

		internal void UpdateText()
		{
			if (contact != null)
			{
				// A non-null LabelPreview wins, and only a null one triggers generation.
				Text = contact.LabelPreview ?? converterContactLabel.GenerateAddressBlock(contact, null, null);
				return;
			}
			Text = null;
		}

		internal void MultipleSelectOne()
		{
			if (dlgViewModel == null)
				return;

			dlgViewModel.AddSelectedContactListItem(this);
		}

		internal void MultipleSelectRange()
		{
			if (dlgViewModel == null)
				return;

			dlgViewModel.AddSelectedContactListItems(this);
		}

		/// <summary>
		/// Lets bindings re-read Text when the value itself is unchanged.
		/// </summary>
		internal void NotifyTextPropertyChanged()
		{
			RaisePropertyChanged(() => Text);
		}
	}
}
