/*
 * Reads and writes custom XML parts inside a PowerPoint package whose bytes are held in the
 * document function args. GetCxml and GetCxmlNamespaces open a copy of those bytes read-only and
 * never change them. The UpdateCxml overloads rewrite the package and store the resulting bytes
 * back into the args, so later reads see the update. Parts are matched by the XML namespace that
 * each part type reports.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;


namespace JalneTro.DocumentEngine.Documents.PowerPoint
{
	public class PowerPointCxmlPartStore : ICxmlPartStorage
	{
		public byte[] DocumentData { get; set; }
		private readonly IDocumentFunctionArgs dfa;

		public PowerPointCxmlPartStore(IDocumentFunctionArgs documentFunctionArgs)
		{
			this.dfa = documentFunctionArgs;
		}
		
		/// <summary>
		/// Returns a fresh T both when there are no document bytes and when no part has T's
		/// namespace, so callers always get an object and never null.
		/// </summary>
		public T GetCxml<T>() where T : class, ICxmlPart, new()
		{
			// If the args data is null return an empty type
			if (dfa.DocumentData == null) return new T();

			using (var openedStream = new MemoryStream(dfa.DocumentData))
			using (var myDoc = PresentationDocument.Open(openedStream, false))
			{
				// A throwaway instance is created only to ask the type for its namespace.
				var cxmlTypeExample = new T();
				var targetNamespace = cxmlTypeExample.GetNamespace();

				var customXmlPart = myDoc.PresentationPart.FindCustomXmlPartByNamespace(targetNamespace);
				// Return an empty instance if no part was found
				if (customXmlPart == null) return new T();
				

				return XmlHelper.DeserializeNotStrict<T>(customXmlPart.GetStream());
			}
		}

		/// <summary>
		/// Serializes the object into an in-memory stream and hands it to the stream overload,
		/// which rewinds it before copying it into the part.
		/// </summary>
		public void UpdateCxml<T>(T customXmlPart) where T : ICxmlPart
		{
			using (var writer = new MemoryStream())
			{
				using (var stringWriter = new System.Xml.XmlTextWriter(writer, System.Text.Encoding.UTF8))
				{
					XmlHelper.Serialize(stringWriter, customXmlPart);
					UpdateCxml(customXmlPart.GetNamespace(), writer);
				}
			}
		}

		/// <summary>
		/// Does nothing if either the document bytes or the stream is null. Otherwise it adds a
		/// part when none has this namespace, or replaces the contents of the existing one.
		/// </summary>
		public void UpdateCxml(string ns, MemoryStream stream)
		{
			if (dfa.DocumentData == null || stream == null) return;

			// The bytes are copied into an expandable MemoryStream rather than wrapped directly,
			// because the package grows when the part is added or rewritten.
			var outputMemoryStream = new MemoryStream();
			outputMemoryStream.Write(dfa.DocumentData, 0, dfa.DocumentData.Length);
			using (PresentationDocument myDoc = PresentationDocument.Open(outputMemoryStream, true))
			{
				var existingCxmlPart = myDoc.PresentationPart.FindCustomXmlPartByNamespace( ns);
				if (existingCxmlPart == null)
				{
					existingCxmlPart =
						myDoc.PresentationPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
				}

				stream.Seek(0, SeekOrigin.Begin);
				existingCxmlPart.FeedData(stream);

				myDoc.PresentationPart.Presentation.Save();
				myDoc.Package.Flush();
			}

			// Read only after the document is disposed, so the package has finished writing into
			// the stream.
			dfa.DocumentData = outputMemoryStream.ToArray();
		}

		/// <summary>
		/// Gives one entry per custom XML part: the root element's namespace, or an empty string
		/// when the root has none. Parts that share a namespace appear more than once.
		/// </summary>
		public List<string> GetCxmlNamespaces()
		{
			if (dfa.DocumentData == null) return new List<string>();

			using (var openedStream = new MemoryStream(dfa.DocumentData))
			using (PresentationDocument document = PresentationDocument.Open(openedStream, false))
			{
				return document.PresentationPart.CustomXmlParts
					.Select(x => System.Xml.Linq.XDocument.Load(x.GetStream()).Root)
					.Select(x =>
					{
						if (x == null) return null;
						return x.Name.NamespaceName;
					})
					.ToList();
			}
		}
	}
}
