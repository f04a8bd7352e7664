/*
 * A custom XML document part that stores a stylesheet element, a file name and a save-on-open flag
 * under a fixed namespace.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;

namespace JalneTro.Shared.DocumentFunction
{
	[DataContract]
	[XmlRoot("DocumentFunctionSavePart", Namespace = "http://schema.jalnetro.com/JalneTroCustomDocumentPart/1", IsNullable = false)]
	[CustomXmlPartNamespace("http://schema.jalnetro.com/JalneTroCustomDocumentPart/1")]
	public class DocumentFunctionSavePart : Document.ICxmlPart
	{
		[DataMember]
		public static string Namespace
		{
			get { return "http://schema.jalnetro.com/JalneTroCustomDocumentPart/1"; }
		}

		[DataMember]
		public XElement StyleSheet { get; set; }

		[DataMember]
		public string Filename { get; set; }

		[DataMember]
		public bool SaveNewDocumentOnOpen { get; set; }

		/// <summary>
		/// Returns the same URI that the XmlRoot and CustomXmlPartNamespace attributes repeat as
		/// literals; all three must stay identical.
		/// </summary>
		public string GetNamespace()
		{
			return DocumentFunctionSavePart.Namespace;
		}
	}
}
