using System.ComponentModel.Composition;
using JalneTro.Shared.Document;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.SubDocuments.ViewModel
{
	/// <summary>
	///     View model of the sub documents pane: the sub document part read from the current
	///     document, and whether reading it again is suppressed.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class SubDocumentsControlViewModel : BaseViewModel
	{
		private JalneTroDocumentSubDocumentPart _subDocumentPart;

		/// <summary>
		///     Null when the document holds no sub document part.
		/// </summary>
		public JalneTroDocumentSubDocumentPart SubDocumentPart
		{
			get { return _subDocumentPart; }
			set { RaisePropertyChanged(ref _subDocumentPart, value); }
		}

		public bool SuppressRefresh { get; set; }
	}
}
