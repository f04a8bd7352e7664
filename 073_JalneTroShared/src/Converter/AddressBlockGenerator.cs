/*
 * Turns one contact into an address-block string: the contact and a shared options object are
 * serialized to XML, and that XML is run through a compiled XSLT. The static constructor loads the
 * stylesheet and the locality document once, and every call reuses them. Caller parameters, or
 * only an LCID when no parameters are given, become XSLT parameters in the empty namespace.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Helper;
using JalneTro.Shared.Stylesheet;

namespace JalneTro.Shared.Converter
{
	public class AddressBlockGenerator
	{
		/// <summary>
		/// Shared by every instance and every call, so the stylesheet is compiled only once.
		/// </summary>
		private static readonly XslCompiledTransform s_transformer;

		private static readonly GlobalViewOptions s_globalViewOptions;

		static AddressBlockGenerator()
		{
			s_transformer = new XslCompiledTransform();

			s_globalViewOptions = new GlobalViewOptions
			{
				OutputFilter = OutputTypeEnum.first,
				MergeAddressList = false,
			};

			// The locality document is attached to the shared options before it is loaded, and
			// each call serializes these options together with its contact.
			s_globalViewOptions.Locality = new XmlDocument();
			var stylesheet = XDocument.Load(ContentInStylesheetLoader.GetStreamFor("contact.xsl"));
			s_transformer.SafeLoadWithEmbeddedImportFiles(stylesheet.CreateReader());

			s_globalViewOptions.Locality.Load(ContentInStylesheetLoader.GetStreamFor("AddressFormat.xml"));
		}

		public string GenerateAddressBlock(ContactItem contactItem, ICollection<KeyValuePair<string, object>> parameters, int? lcid = null)
		{
			if (contactItem == null)
			{
				return string.Empty;
			}

			// An LCID is used only when no parameters are passed. If a collection is supplied,
			// lcid is ignored, even when that collection has no LCID entry.
			if (parameters == null && lcid.HasValue)
			{
				parameters = new Dictionary<string, object>
				{
					{ "LCID", lcid.Value },
				};
			}

			var converterParameter = new ConvertParameterContacts { GlobalViewOptions = s_globalViewOptions };
			converterParameter.ContactItems.Add(contactItem);

			var arguments = new XsltArgumentList();
			parameters?.ToList().ForEach(x => arguments.AddParam(x.Key, string.Empty, x.Value));

			using (var input = new MemoryStream())
			{
				XmlHelper.Serialize(input, converterParameter);
				// Rewinds the stream to its start so the reader sees the serialized XML instead of
				// the end of the stream.
				input.Position = 0;
				var contactReader = XmlReader.Create(input);

				var enhancedListBuilder = new StringWriter();
				s_transformer.Transform(contactReader, arguments, enhancedListBuilder);

				return enhancedListBuilder.ToString();
			}
		}
	}
}
