/*
 * Holds a Word package opened for editing over a private MemoryStream, built from a byte array or
 * copied from a stream. It exposes the package as a custom XML store and as a System.IO.Packaging
 * package. Custom XML parts are looked up and written by namespace. ToArray closes the document so
 * pending edits reach the stream, takes the bytes and disposes the document and the stream, which
 * ends the container's use.
 */
using System.Xml.Linq;
using System.IO;
using System.IO.Packaging;

using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml;
using System;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
	public class WordProcessingDocContainer : IDisposable, ICustomXmlStore, ISystemIOPackageContainer
	{
		public WordProcessingDocContainer(byte[] data, bool isEditable = true)
		{
			var memoryStream = new System.IO.MemoryStream();

			memoryStream.Write(data, 0, data.Length);

			Document = WordprocessingDocument.Open(memoryStream, true);

			Stream = memoryStream;
		}

		public WordProcessingDocContainer(System.IO.Stream data, bool isEditable = true)
		{
			var memoryStream = new System.IO.MemoryStream();
			data.CopyTo(memoryStream);
			// Rewinds the copy after the copy so that Open reads the package from the start.
			memoryStream.Position = 0;
			// The document opens over the private copy, so edits never touch data.
			Document = WordprocessingDocument.Open(memoryStream, true);

			Stream = memoryStream;
		}

		public MemoryStream Stream { get; }

		public WordprocessingDocument Document { get; }



		/// <summary>
		/// Disposes the document before the stream it was opened over.
		/// </summary>
		public void Dispose()
		{
			Document.Dispose();
			Stream.Dispose();
		}

		public byte[] ToArray()
		{
			Document.Close();

			var returnValue = Stream.ToArray();

			Dispose();

			return returnValue;
		}


		public XDocument GetCustomXmlPart(string ns)
		{
			var part = Document.FindCustomXmlPartByNamespace(ns);
			// A missing part returns null, and a found part's stream is disposed once it has been
			// loaded into the XDocument.
			if (part != null)
				using (var partStream = part.GetStream()) return XDocument.Load(partStream);
			else return null;

		}

		public bool UpdateOrCreateCustomXmlPart(string ns, Stream content)
		{
			return Document.UpdateOrCreateCustomXmlPart(ns, content);
		}

		public bool HasCustomXmlPart(string ns)
		{
			return Document.FindCustomXmlPartByNamespace(ns) != null;
		}

		public Package Package => Document.Package;
	}
}
