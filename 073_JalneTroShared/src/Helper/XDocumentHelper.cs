using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using JalneTro.Shared.Utilities;

namespace JalneTro.Shared.Helper
{
	public static class XDocumentHelper
	{
		/// <summary>Load an XDocument and retry if a exception is raised</summary>
		/// <param name="uri">URI to load</param>
		/// <param name="loadOptions">XLinq LoadOptions</param>
		/// <param name="maxRetry">Max retry</param>
		/// <returns>Loaded XDocument</returns>
		public static XDocument Load(string uri, LoadOptions loadOptions = LoadOptions.None, int maxRetry = 5)
		{
			XDocument doc = null;
			var retry = 0;
			// Tries up to maxRetry + 1 times in all, 50 ms apart; once the last attempt fails, the
			// original exception is thrown again.
			while (doc == null)
			{
				try
				{
					using (XmlReader reader = XmlReader.Create(uri))
					{
						doc = XDocument.Load(reader,loadOptions);
					}
				}
				catch (System.Exception e)
				{
					if (retry >= maxRetry)
					{
						throw;
					}
					retry++;
					System.Diagnostics.Trace.TraceError("XDocument.Load Exception Retry:{0} Msg:{1}", retry, e);
					System.Threading.Thread.Sleep(50);
				}
			}
			return doc;
		}

		public static bool GetBoolFromElement(this XDocument document, string name, bool defaultValue)
		{
			// Takes the first element with that name anywhere in the document; its text must be
			// "true" or "false" (any case), or Convert throws FormatException.
			XElement element = document.XPathSelectElement($"//{name}");
			if (element != null)
			{
				defaultValue = System.Convert.ToBoolean(element.Value);
			}

			return defaultValue;
		}

		/// <summary>
		/// Returns a string representing the document, with the encoding attribute omitted.
		/// If encoding is not omitted, a .NET string (which is Unicode internally) is sometimes serialized in the wrong encoding.
		/// </summary>
		public static string ToStringWithNoEncoding(this XDocument xDocument)
		{
			var documentAsString = new StringBuilder();
			// The writer is given a null encoding, so the XML declaration is written without an
			// encoding attribute.
			using (var documentEncodingStringWriter = new EncodingStringWriter(documentAsString, null))
			{
				using (var documentXmlWriter = XmlWriter.Create(documentEncodingStringWriter))
				{
					xDocument.WriteTo(documentXmlWriter);
				}
			}

			return documentAsString.ToString();
		}
	}
}
