using System;
using System.Collections.Generic;
using System.Linq;
using JalneTro.AddIn.Shared.Binding;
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
    }
}
