using System.Linq;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.AddIn.Shared.Binding
{
	/// <summary>
	/// Base of the Word, PowerPoint and Excel wrappers: reads and writes the JalneTro custom XML
	/// parts of the file through its part collection.
	/// </summary>
	public abstract class OfficeBase
	{
		protected CustomXmlPartCollection xmlParts;

		public bool ShowBuiltInXmlParts { get; set; }

		public bool IsSaving { get; set; }

		public bool IsJalneTroDocument()
		{
			return this.GetJalneTroCustomXmlPart() != null;
		}

		/// <summary>
		/// Replaces every part in the namespace with the single new part.
		/// </summary>
		public virtual void SetCustomXmlPart(string xmlPart, string ns)
		{
			foreach (var part in this.xmlParts.Where(t => t.NamespaceUri == ns))
			{
				part.OfficeCustomXmlPart.Delete();
			}

			this.xmlParts.Add(xmlPart);
		}

		public CustomXmlPart GetJalneTroCustomXmlPart()
		{
			return this.xmlParts.FirstOrDefault(t => t.NamespaceUri == JalneTroDocumentPart.Namespace);
		}

		/// <summary>
		/// Returns the part in the namespace of T, or null when the file has none.
		/// </summary>
		public T GetJalneTroCustomXmlPart<T>() where T : class, ICxmlPart, new()
		{
			var ns = new T().GetNamespace();
			var part = this.xmlParts.FirstOrDefault(t => t.NamespaceUri == ns);
			return part == null ? null : XmlHelper.DeserializeNotStrict<T>(part.OfficeCustomXmlPart.XML);
		}

		public JalneTroDocumentPart GetJalneTroDocumentPart()
		{
			return this.GetJalneTroCustomXmlPart<JalneTroDocumentPart>();
		}

		public void SetJalneTroDocumentPart<T>(T part) where T : ICxmlPart
		{
			this.SetCustomXmlPart(XmlHelper.Serialize(part), part.GetNamespace());
		}

		public T ConvertJalneTroCustomXmlPart<T>(string xml) where T : class
		{
			return XmlHelper.DeserializeNotStrict<T>(xml);
		}
	}
}
