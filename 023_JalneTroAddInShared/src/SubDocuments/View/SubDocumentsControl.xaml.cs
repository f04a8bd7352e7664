/*
 * Hosts the sub document view: its DataContext is the view model, and on Loaded or
 * RefreshSubDocuments it asks the controller for the active Word document's sub document part and
 * gives it to the view model, unless SuppressRefresh is set.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using JalneTro.AddIn.Shared.SubDocuments.ViewModel;

namespace JalneTro.AddIn.Shared.SubDocuments.View
{
	/// <summary>
	///     Interaction logic for SubDocumentsControl.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class SubDocumentsControl : UserControl
	{
		#region Declarations, Types, Constructors

		public SubDocumentsControl()
		{
			InitializeComponent();
			// Creates a default view model, which a MEF import of ViewViewModel can replace;
			// SuppressRefresh needs one present.
			ViewViewModel = new SubDocumentsControlViewModel();
		}

		public SubDocumentsControl(SubDocumentController controller) : this()
		{
			Controller = controller;
		}

		#endregion

		[Import]
		public SubDocumentsControlViewModel ViewViewModel
		{
			get { return DataContext as SubDocumentsControlViewModel; }
			set { DataContext = value; }
		}

		public SubDocumentController Controller { get; set; }

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Controller must be set before Loaded fires; the part is null when the document holds
			// none.
			if (!SuppressRefresh)
				ViewViewModel.SubDocumentPart = Controller.GetSubDocumentPart(Controller.Application.GetActiveDocument()
				                                                                        .WordDocument);
		}

		/// <summary>
		///     Reload the sub documents.
		/// </summary>
		public void RefreshSubDocuments()
		{
			if (!SuppressRefresh) ViewViewModel.SubDocumentPart = Controller.GetSubDocumentPart(Controller.Application.GetActiveDocument().WordDocument);
		}

		/// <summary>
		///     Gets and sets the suppress refresh flag of the view model
		/// </summary>
		public bool SuppressRefresh
		{
			get { return ViewViewModel.SuppressRefresh; }
			set { ViewViewModel.SuppressRefresh = value; }
		}
	}
}
