/*
 * Collects XML namespace URIs as constants, one for each kind of custom document part, so code
 * that reads and code that writes those parts use the same string. Each URI ends in the version
 * segment /1. The finalized inner data model variant adds /Finalized to the document part URI.
 */
using System.Runtime.Serialization;

namespace JalneTro.Shared.Document
{
    [DataContract]
    public static class SharedNamespaces
    {
        [DataMember]
        public const string DocumentPartNamespace = "http://schema.docsuite.example/JalneTroDocumentPart/1";

        /// <summary>
        /// Starts with the full DocumentPartNamespace value, so a prefix comparison against
        /// DocumentPartNamespace also matches this one.
        /// </summary>
        [DataMember]
        public const string DocumentPartNamespaceInnerDataModelFinalized = "http://schema.docsuite.example/JalneTroDocumentPart/1/Finalized";

        /// <summary>
        /// Its path segment is JalneTroCustomDocumentPart, which does not follow the constant's
        /// name.
        /// </summary>
        [DataMember]
        public const string DocumentFunctionSavePartNamespace = "http://schema.docsuite.example/JalneTroCustomDocumentPart/1";

        [DataMember]
        public const string CustomDataStoreItemNamespace = "http://schema.docsuite.example/JalneTroCustomDataStoreItem/1";

        [DataMember]
        public const string DocumentSubDocumentPartNamespace = "http://schema.docsuite.example/JalneTroDocumentSubDocumentPart/1";

        [DataMember]
        public const string ImageDefinitionPartNamespace = "http://schema.docsuite.example/JalneTroImageDefinitionPart/1";

        [DataMember]
        public const string ExtendedBindingPartNamespace = "http://schema.docsuite.example/JalneTroExtendedBindingPart/1";

        [DataMember]
        public const string ContactsPartNamespace = "http://schema.docsuite.example/JalneTroContactsPart/1";

        [DataMember]
        public const string FormattingPartNamespace = "http://schema.docsuite.example/JalneTroFormattingPart/1";

        [DataMember]
        public const string PrintDefinitionPartNamespace = "http://schema.docsuite.example/JalneTroPrintDefinitionPart/1";

        [DataMember]
        public const string RegulationsDefinitionPartNamespace = "http://schema.docsuite.example/JalneTroRegulationsDefinitionPart/1";

        [DataMember]
        public const string EmailSignaturePartNamespace = "http://schema.docsuite.example/JalneTroEMailSignaturePart/1";

        [DataMember]
        public const string SnippetsPartNamespace = "http://schema.docsuite.example/JalneTroSnippetsPart/1";
    }
}
