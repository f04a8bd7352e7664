using System;
using System.Windows;
using System.Windows.Input;
using JalneTro.AddIn.Shared.Mail;

namespace JalneTro.AddIn.Shared.Binding
{
	/// <summary>
	/// Task pane of the data binding designer: lists the nodes of the document's JalneTro part
	/// and inserts the node double-clicked or selected into the document or, with the buttons
	/// shown once Outlook hands them, into its rich-text and plain-text editors. The view model
	/// is the DataContext.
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
			set
			{
				viewModel.RichTextEditor = value;
				InsertRtfButton.Visibility = value != null ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public TextEditorPane TextEditor
		{
			get { return viewModel.TextEditor; }
			set
			{
				viewModel.TextEditor = value;
				InsertTxtButton.Visibility = value != null ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Only nodes that propose a value control can be inserted.
		/// </summary>
		private void NodesTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			InsertButton_Click(sender, e);
		}

		private void InsertButton_Click(object sender, RoutedEventArgs e)
		{
			var node = NodesTree.SelectedItem as DataBindingNode;
			if (node != null && node.ProposedType is ValueControl)
			{
				viewModel.InsertControl(node);
			}
		}

		private void InsertRtfButton_Click(object sender, RoutedEventArgs e)
		{
			var node = NodesTree.SelectedItem as DataBindingNode;
			if (node != null && node.ProposedType is ValueControl type)
			{
				viewModel.InsertControlRtf(type, node);
			}
		}

		private void InsertTxtButton_Click(object sender, RoutedEventArgs e)
		{
			var node = NodesTree.SelectedItem as DataBindingNode;
			if (node != null && node.ProposedType is ValueControl type)
			{
				viewModel.InsertControlTxt(type, node);
			}
		}
	}
}
