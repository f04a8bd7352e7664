using System.Xml.Serialization;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using JalneTro.AddIn.Shared.Helper;
using JalneTro.Shared.Document;
using System;
using System.IO;

namespace JalneTro.AddIn.Shared.SubDocuments.ViewModel
{
	public class SubDocumentController
	{
		public SubDocumentController(AppConnector application)
		{
			Application = application;
			CurrentProfileId = Guid.Empty;
		}

		#region Properties and objects

		public AppConnector Application { get; set; }
		public Guid CurrentProfileId { get; set; }

		private readonly XmlSerializer subDocumentPartSerializer = new
			XmlSerializer(typeof (JalneTroDocumentSubDocumentPart));

		#endregion

		/// <summary>
		///     Gets the sub document CustomXMLPart of the current document
		///     and returns null if not present
		/// </summary>
		/// <returns>Sub document CustomXMLPart</returns>
		private NetOffice.OfficeApi.CustomXMLPart GetSubDocumentXmlPart(Document doc)
		{
			// Only parts in this namespace count as the sub-document list.
			var subDocCustomXMLParts =
				doc.CustomXMLParts.SelectByNamespace("http://schema.jalnetro.com/JalneTroDocumentSubDocumentPart/1");

			// Office collections start at 1, so index 1 is the first match; any further matches
			// are ignored.
			if (subDocCustomXMLParts.Count > 0)
				return subDocCustomXMLParts[1];

			return null;
		}

		/// <summary>
		///     Tries to get the current sub document part
		/// </summary>
		/// <returns>
		///     JalneTroDocumentSubDocumentPart
		///     - else null if the document holds no sub document part
		/// </returns>
		public JalneTroDocumentSubDocumentPart GetSubDocumentPart(Document doc)
		{

			// The using block disposes the wrapped part on both paths; a null part is allowed
			// because using skips disposal for null.
			using (var customXmlPart = GetSubDocumentXmlPart(doc))
			{
				if (customXmlPart != null)
				{
					// If the root element is not a JalneTroDocumentSubDocumentPart, Deserialize
					// throws; the "as" cast gives null only when the result has another type.
					return
						subDocumentPartSerializer
							.Deserialize((new StringReader(customXmlPart.XML))) as
						JalneTroDocumentSubDocumentPart;
				}

				// should return null
				return null;
			}
		}
	}
}
