using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Runtime.Serialization;
using System.IO;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary>
    /// This class represents the arguments that are passed to the inner document function.
    /// </summary>
    [DataContract]
    public class DocumentFunctionArgs : IDocumentFunctionArgs, ICxmlPartStorage
    {
        /// <summary>
        /// Gets or sets the TemplateId.
        /// </summary>
        [DataMember]
        public TemplateIds TemplateId { get; set; }

        /// <summary>
        /// Gets or sets the DocumentId.
        /// </summary>
        [DataMember]
        public Guid DocumentId { get; set; }

        /// <summary>
        /// Gets or sets the document language.
        /// </summary>
        [DataMember]
        public int DocumentLanguageId { get; set; }

        /// <summary>
        /// Gets or sets the user interface language.
        /// </summary>
        [DataMember]
        public int UILanguageId { get; set; }

        /// <summary>
        /// Gets or sets the window that has to act as parent for all modal dialogs (this avoids input focus problems).
        /// Note: this handle MUST be an unmanaged HWND an is therefore a 32bit value.
        /// Converting this value to a .NET IntPtr using IntPtr.ToInt32() results in a loss of data and therefore must
        /// be converted to IntPtr using new IntPtr(double).
        /// Consequently this property must not be used out-process.
        /// Create new DocumentFunctionArgs via the copy constructor for out-process use and do not copy this user interface
        /// related property.
        /// </summary>
        /// <value>
        /// The window handle to use as parent for UI Dialogs.
        /// </value>
        [DataMember]
        public nint WindowHandle { get; set; }

        /// <summary>
        /// Gets or sets the document in form of a byte array.
        /// </summary>
        [DataMember]
        public byte[] DocumentData { get; set; }

        /// <summary>
        /// Gets or sets the execution context.
        /// </summary>
        [DataMember]
        public Profile Profile { get; set; }

        /// <summary>
        /// Gets or sets the commands to execute.
        /// </summary>
        /// <value>
        /// The commands.
        /// </value>
        [DataMember]
        public string[] Commands { get; set; }

        /// <summary>
        /// Gets or sets the MetaTemplateId which is used to identify the document implementation type
        /// See <see cref="JalneTro.DocumentEngine.Documents.IMetaTemplate"/>.
        /// </summary>
        [DataMember]
        public Guid MetaTemplateId { get; set; }

        /// <summary>
        /// Gets or sets the Sender. This is mainly used to decide which word instance to use.
        /// </summary>
        [DataMember]
        public SenderType Sender { get; set; }

        /// <summary>
        /// Gets or sets the approach as XElement.
        /// </summary>
        [DataMember]
        public XElement Arguments { get; set; }

        /// <summary>
        /// Gets or sets the settings.
        /// </summary>
        [DataMember]
        public IDictionary<string, string> Settings { get; set; }

        /// <summary>
        /// Gets or sets the file path to save the current document that was passed in via
        /// <see cref="DocumentData"/>. If the value is empty or null then the file
        /// path will be a temporary file. The default value is empty.
        /// </summary>
        /// <remarks>If this member is set documents will be stored to this file path.</remarks>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Contains true if file has been saved otherwise false. This value is only filled on some
        /// functions. See <see cref="DocumentFunctionOverview{TResult}" /> for details.
        /// </summary>
        [DataMember]
        public bool IsFileSaved { get; set; }

        /// <summary>
        /// Gets or sets the shape states.
        /// </summary>
        [DataMember]
        public Dictionary<string, bool> ShapeStates { get; set; }

        /// <summary>
        /// The Configuration for this function.
        /// </summary>
        [DataMember]
        public Configuration Configuration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this document emits its document context.
        /// </summary>
        /// <value>
        ///   <c>true</c> if emit document context is set; otherwise, <c>false</c>.
        /// </value>
        [DataMember]
        public bool EmitDocumentContext { get; set; }

        /// <summary>
        /// This document language to use if the document is new.
        /// The document does not bind to input language.
        /// </summary>
        [DataMember]
        public int DefaultDocumentLcid { get; set; }

        /// <summary>
        /// Not a DataMember, so this flag is not carried by data-contract serialization and comes
        /// back as false on the receiving side rather than the constructor's true.
        /// </summary>
        public bool ValidateSupportedLanguages { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentFunctionArgs"/> class.
        /// </summary>
        public DocumentFunctionArgs()
        {
            // A Profile is always created so callers can read it without a null check;
            // serialization may still replace it.
            this.Profile = new Profile();
            this.ValidateSupportedLanguages = true;
        }


        #region Cxml Persistency Store
        /// <summary>Handler to get ,set and update the cxml data</summary>
        private ICxmlPartStorage _partHandler;

        /// <summary>Init the _partHandler - implementation depeneds on the current office app</summary>
        private void InitHandler()
        {
            // The handler is created once and then reused, so changing Sender after the first cxml
            // call has no effect on which store is used.
            if (_partHandler == null)
            {
                switch (this.Sender)
                {
                    // Outlook shares the Word store, and so does the Word add-in, which sends
                    // its documents to the client as Client.
                    case SenderType.Word:
                    case SenderType.Outlook:
                    case SenderType.Client:
                        _partHandler = new WordCxmlPartStore(this);
                        break;
                    case SenderType.Excel:
                        _partHandler = new ExcelCxmlPartStore(this);
                        break;
                    case SenderType.PowerPoint:
                        _partHandler = new PowerPointCxmlPartStore(this);
                        break;
                    // Any other sender gets a no-op store: reads return empty objects and writes
                    // are discarded.
                    default:
                        _partHandler = new NullCxmlPartStore();
                        break;
                }
            }
        }

        /// <summary>Gets the cxml.</summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetCxml<T>()
            where T : class, ICxmlPart, new()
        {
            // Each public cxml method initializes the handler first because the Sender may be set
            // after construction.
            InitHandler();
            return _partHandler.GetCxml<T>();
        }

        /// <summary>Updates the cxml.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="customXmlPart">The custom XML part.</param>
        public void UpdateCxml<T>(T customXmlPart)
            where T : ICxmlPart
        {
            InitHandler();
            _partHandler.UpdateCxml(customXmlPart);
        }

        /// <summary>Updates the store part by given namespace - identifies store part by rootelement - and stream
        /// Is used for external doc function: Store Quillpart to document</summary>
        /// <param name="ns">Namespace.</param>
        /// <param name="stream">The stream.</param>
        public void UpdateCxml(string ns, MemoryStream stream)
        {
            InitHandler();
            _partHandler.UpdateCxml(ns, stream);
        }

        /// <summary>Gets all namespaces which could be found in the custom document parts</summary>
        public System.Collections.Generic.List<string> GetCxmlNamespaces()
        {
            InitHandler();
            return _partHandler.GetCxmlNamespaces();
        }

        #endregion
    }
}
