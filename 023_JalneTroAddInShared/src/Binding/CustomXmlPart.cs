using NetOffice.OfficeApi;
using JalneTro.Core.Helper;
using System.Collections.Generic;
using System.ComponentModel;

namespace JalneTro.AddIn.Shared.Binding
{
    public class CustomXmlPart : INotifyPropertyChanged
    {
        private List<CustomXmlNode> _rootNodes;

        private bool _hasInitializedFromDocumentElement = false;

        /// <summary>
        /// List that contains the CustomXmlNode instance for the document element of the custom xml part.
        /// If the document element was not available when the part was created, it is added the next time
        /// this property is accessed.
        /// </summary>
        public IEnumerable<CustomXmlNode> RootNodes
        {
            get
            {
                if (!_hasInitializedFromDocumentElement)
                {
                    InitializeFromDocumentElement();
                }
                return _rootNodes;
            }
        }

        public CustomXMLPart OfficeCustomXmlPart
        {
            get; private set;
        }

        /// <summary>
        /// ID of the custom XML part.
        /// </summary>
        public string ID
        {
            get { return OfficeCustomXmlPart.Id; }
        }

        /// <summary>
        /// The namespace URI for the document element of the custom xml part.
        /// </summary>
        public string NamespaceUri
        {
            get { return OfficeCustomXmlPart.NamespaceURI; }
        }

        /// <summary>
        /// Creates a new instance from the underlying Word objects.
        /// </summary>
        public CustomXmlPart(CustomXMLPart wordXmlPart)
        {
            OfficeCustomXmlPart = wordXmlPart;

            // The list must exist before InitializeFromDocumentElement runs, because that method
            // adds to it.
            _rootNodes = new List<CustomXmlNode>();

            InitializeFromDocumentElement();
        }

        /// <summary>
        /// Gets the XML prefix in the custom XML part for the specified namespace URI, or null if the namespace URI is not declared in the XML part. 
        /// </summary>
        public string LookupPrefix(string namespaceUri)
        {
            return OfficeCustomXmlPart.NamespaceManager.LookupPrefix(namespaceUri);
        }

        private void InitializeFromDocumentElement()
        {
            // The root node is added only when the document element is available; otherwise the
            // flag stays false and the next RootNodes read tries again.
            if (OfficeCustomXmlPart.DocumentElement.IsAlive())
            {
                _rootNodes.Add(new CustomXmlNode(this, OfficeCustomXmlPart.DocumentElement));
                // Set only after a successful add, so the document element node is added at most
                // once.
                _hasInitializedFromDocumentElement = true;
            }
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copy the handler first so that a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
