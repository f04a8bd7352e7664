/*
 * Represents one label entry bound to a view: it holds a contact, derives display text from it,
 * and tracks selection and lock state with change notifications. Number 0 marks a source entry,
 * and IsAttached checks whether that entry's contact is referenced by any of the owning dialog's
 * Labels. Select, multi-select, add and remove actions are forwarded to the owning
 * LabelDlgViewModel, which does the actual work.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Converter;

namespace JalneTro.LabelData.ViewModel
{
	public class LabelViewModel : NotificationObject
	{
		#region Felder

		private readonly AddressBlockGenerator converterContactLabel = new AddressBlockGenerator();
		private          ContactItem           contact;
		private          bool                  isLocked;
		private          bool                  isSelected;
		private          string                text;

		private readonly LabelDlgViewModel dlgViewModel;

		#endregion

		#region Eigenschaften

		/// <summary>
		/// A different contact rebuilds Text and also notifies IsEmpty, because IsEmpty is derived
		/// from the contact.
		/// </summary>
		public ContactItem Contact
		{
			get { return this.contact; }

			set
			{
				if (ReferenceEquals(value, this.contact))
				{
					return;
				}

				this.contact = value;
				UpdateText();

				RaisePropertyChanged(() => Contact);
				RaisePropertyChanged(() => IsEmpty);
			}
		}

		public string Text
		{
			// Because ?: binds looser than ??, a locked label shows "X"; otherwise it shows the
			// stored text, and failing that its number, so an empty unlocked label 5 shows "5".
			get { return IsLocked ? "X" : this.text ?? Number.ToString(CultureInfo.InvariantCulture); }
			set
			{
				if (value == this.text)
				{
					return;
				}

				this.text = value;

				if (this.text != null)
				{
					// Undoes the XML escaping of ampersands, so "A &amp; B" is shown as "A & B".
					this.text = this.text.Replace("&amp;", "&");
				}

				RaisePropertyChanged(() => Text);
			}
		}

		public bool Selected
		{
			get { return this.isSelected; }

			set
			{
				if (value == this.isSelected)
				{
					return;
				}

				this.isSelected = value;
				RaisePropertyChanged(() => Selected);
			}
		}

		public bool IsLocked
		{
			get { return this.isLocked; }

			set
			{
				if (value == this.isLocked)
				{
					return;
				}

				this.isLocked = value;

				RaisePropertyChanged(() => IsLocked);
				// Text is raised as well because its getter depends on IsLocked; IsNotLocked is
				// notified separately through NotifyLockedPropertyChanged.
				RaisePropertyChanged(() => Text);
			}
		}

		public bool IsNotLocked
		{
			get { return !this.isLocked; }
		}

		public bool IsAttached
		{
			get
			{
				if (!IsSourceLabel ||
				     Contact == null ||
				     this.dlgViewModel == null ||
				     this.dlgViewModel.Labels == null)
				{
					return false;
				}

				// Matching is by reference, so a different ContactItem with equal values does not
				// count as attached.
				return this.dlgViewModel.Labels.Any(label => ReferenceEquals(label.Contact, Contact));
			}
		}

		public bool IsEmpty
		{
			get { return this.contact == null; }
		}

		public int Number { get; protected set; }

		public bool IsSourceLabel
		{
			get { return Number == 0; }
		}

		#endregion

		#region Konstruktoren

		protected LabelViewModel()
		{
		}

		public LabelViewModel(int number, LabelDlgViewModel dlgViewModel)
		{
			Number            = number;
			this.dlgViewModel = dlgViewModel;
		}

		/// <summary>
		/// Same as passing number 0, so the label is a source label.
		/// </summary>
		public LabelViewModel(LabelDlgViewModel dlgViewModel)
		{
			Number            = 0;
			this.dlgViewModel = dlgViewModel;
		}

		#endregion

		#region Methoden

		internal void Select(bool selectContactFromList = true)
		{
			if (this.dlgViewModel == null)
			{
				return;
			}

			this.dlgViewModel.SelectLabel(this, selectContactFromList);
		}

		internal void MultipleSelectOne()
		{
			if (this.dlgViewModel == null)
			{
				return;
			}

			this.dlgViewModel.AddSelectedContactListItem(this);
		}

		internal void MultipleSelectRange()
		{
			if (this.dlgViewModel == null)
			{
				return;
			}

			this.dlgViewModel.AddSelectedContactListItems(this);
		}

		internal void AddContact(bool selectNextLabel = true)
		{
			// Selects this label without also selecting its contact in the list before the dialog
			// adds a contact.
			Select(false);
			this.dlgViewModel.AddContact(selectNextLabel);
		}

		internal void RemoveContact()
		{
			// Source labels are left alone, so only numbered labels can detach a contact.
			if (IsSourceLabel)
			{
				return;
			}

			Select();
			this.dlgViewModel.DetachContact();
		}

		internal void UpdateText()
		{
			if (this.contact != null)
			{
                // LabelPreview takes priority over the generated block. Assigning through the Text
                // setter applies the &amp; unescaping.
                Text = this.contact.LabelPreview ?? converterContactLabel.GenerateAddressBlock(this.contact, null, null);
				return;
			}

			Text = null;
		}

		/// <summary>
		/// IsAttached has no backing field and depends on the dialog's Labels, so it cannot notify
		/// itself and is raised on request here.
		/// </summary>
		internal void NotifyAttachedPropertyChanged()
		{
			RaisePropertyChanged(() => IsAttached);
		}

		internal void NotifyLockedPropertyChanged()
		{
			RaisePropertyChanged(() => IsNotLocked);
		}

		#endregion
	}
}
