/*
 * View model for the content control properties dialog. Three flags raise change notifications for
 * binding, and UpdateContentControl copies them onto each content control in SelectedText.
 * HasContentControls is derived from SelectedText, so the SelectedText setter re-raises it.
 */
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;

namespace JalneTro.AddIn.Shared.Binding.ContentControlProperties
{
	public class ContentControlPropertiesViewModel : NotificationObject
	{
		private bool _removeByEdit;
		public bool RemoveByEdit
		{
			get { return _removeByEdit; }
			set
			{
				_removeByEdit = value;
				RaisePropertyChanged(() => RemoveByEdit);
			}
		}

		private bool _canBeDeleted;
		public bool CanBeDeleted
		{
			get { return _canBeDeleted; }
			set
			{
				_canBeDeleted = value;
				RaisePropertyChanged(() => CanBeDeleted);
			}
		}

		private bool _canBeEdited;
		public bool CanBeEdited
		{
			get { return _canBeEdited; }
			set
			{
				_canBeEdited = value;
				RaisePropertyChanged(() => CanBeEdited);
			}
		}

		/// <summary>
		/// Returns false rather than throwing when no selection has been assigned yet.
		/// </summary>
		public bool HasContentControls
		{
			get { return SelectedText != null && SelectedText.ContentControls.Any(); }
		}

		private Document _document;
		public Document Document
		{
			get { return _document; }
			set
			{
				_document = value;
				RaisePropertyChanged(() => Document);
			}
		}

		private NetOffice.WordApi.Selection _selectedText;
		public NetOffice.WordApi.Selection SelectedText
		{
			get { return _selectedText; }
			set
			{
				_selectedText = value;
				RaisePropertyChanged(() => SelectedText);
				RaisePropertyChanged(() => HasContentControls);
			}
		}

		public void UpdateContentControl()
		{
			// SelectedText must be set before this is called; a null selection throws here.
			foreach (var cc in SelectedText.ContentControls.OfType<NetOffice.WordApi.ContentControl>())
			{
				// All three properties are cleared first and then written from the dialog flags,
				// so each control ends up with only the values chosen in the dialog, whatever it
				// held before.
				cc.Temporary = false;
				cc.LockContentControl = false;
				cc.LockContents = false;

				cc.Temporary = RemoveByEdit;
				cc.LockContentControl = CanBeDeleted;
				cc.LockContents = CanBeEdited;
			}
		}
	}
}
