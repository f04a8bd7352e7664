/*
 * Wraps a PowerPoint package opened for editing over a private MemoryStream, and exposes it as a
 * custom XML store and as a System.IO.Packaging package. The custom XML methods find parts by
 * namespace. ToArray closes the document so its changes are saved into the stream, copies the
 * bytes and disposes both, which ends the container's use.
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
	public class PowerPointDocContainer : IDisposable, ICustomXmlStore, ISystemIOPackageContainer
	{
		public PowerPointDocContainer(byte[] data, bool isEditable = true)
		{
			var memoryStream = new System.IO.MemoryStream();

			memoryStream.Write(data, 0, data.Length);

			Document = PresentationDocument.Open(memoryStream, true);

			Stream = memoryStream;
		}

		public MemoryStream Stream { get; }

		public PresentationDocument Document { get; }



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
			// A null result means no custom XML part has that namespace, and the method then
			// returns null rather than throwing.
			var part = Document.FindCustomXmlPartByNamespace(ns);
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
