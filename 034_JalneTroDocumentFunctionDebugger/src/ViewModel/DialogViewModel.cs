using System;
using System.Windows.Input;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using Microsoft.Practices.Prism.Commands;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentFunction.Debugger.ViewModel
{
	/// <summary>
	/// Holds what the debugger dialog shows and the answer the user gives; the view closes itself
	/// when ClosingRequest is raised.
	/// </summary>
	public class DialogViewModel
	{
		public DialogViewModel()
		{
			OkCommand = new DelegateCommand(() => RequestClose(true));
			CancelCommand = new DelegateCommand(() => RequestClose(false));
		}

		public event EventHandler ClosingRequest;

		public IDocumentFunctionArgs DocumentFunctionArgs { get; set; }

		public JalneTroDocumentPart DocumentPart { get; set; }

		public string Configuration { get; set; }

		public bool DocumentIsStillWordTemplate { get; set; }

		public TemplatePipeline.ContentContainer DocumentContent { get; set; }

		public bool? DialogResult { get; private set; }

		public ICommand OkCommand { get; }

		public ICommand CancelCommand { get; }

		private void RequestClose(bool result)
		{
			DialogResult = result;
			ClosingRequest?.Invoke(this, EventArgs.Empty);
		}
	}
}
