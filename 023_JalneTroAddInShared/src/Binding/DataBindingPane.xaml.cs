using System;
using System.Windows.Input;
using JalneTro.AddIn.Shared.Mail;

namespace JalneTro.AddIn.Shared.Binding
{
	/// <summary>
	/// Task pane of the data binding designer: lists the nodes of the document's JalneTro part
	/// and inserts the node double-clicked. The view model is the DataContext.
	/// </summary>
	public partial class DataBindingPane
	{
		private readonly DataBindingPaneViewModel viewModel = new DataBindingPaneViewModel();

		public DataBindingPane()
		{
			InitializeComponent();
			DataContext = viewModel;
		}

		public event EventHandler AfterToolboxInserted
		{
			add { viewModel.AfterToolboxInserted += value; }
			remove { viewModel.AfterToolboxInserted -= value; }
		}

		public Document Document
		{
			get { return viewModel.Document; }
			set { viewModel.Document = value; }
		}

		/// <summary>
		/// The view model of the extended binding pane of the same document (Word design mode).
		/// </summary>
		public ExtendedBinding.ViewModel.ExtendedBindingViewModel ExtendedBindingViewViewModel { get; set; }

		public Workbook Workbook
		{
			get { return viewModel.Workbook; }
			set { viewModel.Workbook = value; }
		}

		public Presentation Presentation
		{
			get { return viewModel.Presentation; }
			set { viewModel.Presentation = value; }
		}

		public RichTextEditorPane RichTextEditor
		{
			get { return viewModel.RichTextEditor; }
			set { viewModel.RichTextEditor = value; }
		}

		public TextEditorPane TextEditor
		{
			get { return viewModel.TextEditor; }
			set { viewModel.TextEditor = value; }
		}

		/// <summary>
		/// Only nodes that propose a value control can be inserted.
		/// </summary>
		private void NodesTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var node = NodesTree.SelectedItem as DataBindingNode;
			if (node != null && node.ProposedType is ValueControl)
			{
				viewModel.InsertControl(node);
			}
		}
	}
}
