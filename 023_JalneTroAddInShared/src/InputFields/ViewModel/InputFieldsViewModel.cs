using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.AddIn.Shared.Binding;
using JalneTro.Core.Helper;
using JalneTro.Core.IPC;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.AddIn.Shared.InputFields.ViewModel
{
    /// <summary>
    /// The input fields of a document: its content controls mapped to document data. A field whose
    /// text is empty still has to be filled in.
    /// </summary>
    public class InputFieldsViewModel : BaseViewModel
    {
        private Document document;
        private List<NetOffice.WordApi.ContentControl> nodes = new List<NetOffice.WordApi.ContentControl>();
        private bool documentIsStale;
        private string documentStaleInformation;
        private Guid? templateId;

        public InputFieldsViewModel()
        {
            NextCommand = new DelegateCommand(SelectNextField);
            PrevCommand = new DelegateCommand(SelectPreviousField);
            RefreshCommand = new DelegateCommand(RefreshNodes);
            NewDocumentCommand = new DelegateCommand(CreateNewDocument);
        }

        /// <summary>
        /// Selects the first field after the selection in the document, the first again after the last.
        /// </summary>
        public DelegateCommand NextCommand { get; }

        /// <summary>
        /// Selects the last field before the selection in the document, the last again before the first.
        /// </summary>
        public DelegateCommand PrevCommand { get; }

        public DelegateCommand RefreshCommand { get; }

        /// <summary>
        /// Asks the client for a new document from the template of the stale one.
        /// </summary>
        public DelegateCommand NewDocumentCommand { get; }

        /// <summary>
        /// Setting the document reads its fields.
        /// </summary>
        public Document Document
        {
            get { return document; }
            set
            {
                document = value;
                RefreshNodes();
            }
        }

        public List<NetOffice.WordApi.ContentControl> Nodes
        {
            get { return nodes; }
            private set { RaisePropertyChanged(ref nodes, value); }
        }

        public bool HasFields => Nodes.Count > 0;

        public bool HasMissingFields => Nodes.Any(node => string.IsNullOrWhiteSpace(node.Range.Text));

        public bool DocumentIsStale
        {
            get { return documentIsStale; }
            set { RaisePropertyChanged(ref documentIsStale, value); }
        }

        public string DocumentStaleInformation
        {
            get { return documentStaleInformation; }
            set { RaisePropertyChanged(ref documentStaleInformation, value); }
        }

        public Guid? TemplateId
        {
            get { return templateId; }
            set { RaisePropertyChanged(ref templateId, value); }
        }

        public void RefreshNodes()
        {
            Nodes = document == null
                ? new List<NetOffice.WordApi.ContentControl>()
                : document.WordDocument.ContentControls.Where(control => !string.IsNullOrEmpty(control.XMLMapping.XPath)).ToList();
            RaisePropertyChanged(nameof(HasFields));
            RaisePropertyChanged(nameof(HasMissingFields));
        }

        private void SelectNextField()
        {
            if (document == null) return;

            var selection = document.WordDocument.Application.Selection;
            var field = Nodes.FirstOrDefault(node => node.Range.Start > selection.End) ?? Nodes.FirstOrDefault();
            field?.Range.Select();
        }

        private void SelectPreviousField()
        {
            if (document == null) return;

            var selection = document.WordDocument.Application.Selection;
            var field = Nodes.LastOrDefault(node => node.Range.End < selection.Start) ?? Nodes.LastOrDefault();
            field?.Range.Select();
        }

        private void CreateNewDocument()
        {
            // The client reads "jalnetro:new=<id>" as the /New switch, in a new instance that hands it
            // to the running one.
            using (var client = new JalneTroClientServiceProxy(new EmptyJalneTroClientServiceCallback()))
            {
                client.Service.InvokeViaUriArgs($"jalnetro:new={TemplateId}");
            }
        }
    }
}
