/*
 * Defines a Word meta template that takes no part in combining, together with extension helpers
 * for Open XML Word documents. The helpers open flat-OPC XML strings, find custom XML parts by
 * path or root namespace, and read or write serialized objects in those parts. They also run one
 * action over the body, headers and footers of the main document and of every XML alt-chunk. The
 * alt-chunk pass converts each chunk to a package, edits it, and writes it back as flat OPC.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.Word
{
	[Export(typeof(IMetaTemplate))]
	public class WordVirtualTemplate : BaseMetaTemplate, Pipeline.TemplatePipeline.IMetaTemplate
	{
		// Do not change this id after publication, since it is a relation to the define document 
		public static readonly Guid ID = new Guid("0A3AC64D-EC36-4BCD-B057-41379A502FED");
		public override Guid Id => ID;
		
		public override string Name => Resource.WordVirtualTemplateTitle;
		public override IApplication Application => MicrosoftWord.Application;
		/// <summary>
		/// Lists the Word template and a new instance of this template as the templates it inherits
		/// from.
		/// </summary>
		public override List<IMetaTemplate> QueryInheritedMetaTemplates()
		{
			return new List<IMetaTemplate> {new WordTemplate(), new WordVirtualTemplate()};
		}

		public override byte[] GetEmptyTemplate() => Resource.WordTemplate;
		public override bool CanBeOpenedInDesignMode => false;
		public override bool ShowIconOnlyInAdminMode => true;


		public override Bitmap GetIcon(int dimension)
		{
			switch (dimension)
			{
				case 16:
					return Resource.VirtualTemplateMarker16;
				case 32:
					return Resource.VirtualTemplateMarker32;
				default:
					return Resource.VirtualTemplateMarker64;
			}
		}

		/// <summary>
		/// Intentionally empty: both containers are left exactly as they were passed in.
		/// </summary>
		public override void Combine(CreationContext context, ContentContainer content, ContentContainer mergeSource)
		{
		}
		/// <summary>
		/// Uses the same sub-template merge as WordTemplate.
		/// </summary>
		public override void MergeSubTemplate(CreationContext context, ContentContainer target, System.Collections.Generic.List<(string, int, ContentContainer)> subContents)
		{
			SubTemplateMerger.Merge(context, target, subContents);
		}
		public override string ContentType => "Word Template";

		string Pipeline.TemplatePipeline.IMetaTemplate.Id => Id.ToString();
	}

	public static class WordDocumentExtensions
	{
		/// <summary>
		/// The extension target is ignored; a new document is opened from the XML string.
		/// </summary>
		public static WordprocessingDocument Open(this WordprocessingDocument wp, string docXml, bool isEditable)
		{
			return Open(docXml, isEditable);
		}

		/// <summary>
		/// Parses the flat-OPC XML, converts it to a package stream and opens it. The caller must
		/// dispose the returned document.
		/// </summary>
		public static WordprocessingDocument Open(string docXml, bool isEditable)
		{
			return WordprocessingDocument.Open(OpcHelper.FlatToOpc(XDocument.Parse(docXml)), isEditable);
		}

		/// <summary>
		/// The leading slash keeps matches to whole file names: "item1.xml" matches
		/// "/customXml/item1.xml" in any letter case, but not "/customXml/myitem1.xml". Only the
		/// first match is returned.
		/// </summary>
		public static CustomXmlPart FindCustomXmlPartByPath(this WordprocessingDocument wp, string fullPathName)
		{
			string partName = "/" + fullPathName;
			return
				wp.MainDocumentPart.CustomXmlParts.FirstOrDefault(
					t => t.Uri.OriginalString.EndsWith(partName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Each part is loaded in turn until one's root namespace equals ns. A part whose root has
		/// no namespace therefore matches an empty ns.
		/// </summary>
		public static CustomXmlPart FindCustomXmlPartByNamespace(this WordprocessingDocument wp, string ns)
		{
			return
				wp.MainDocumentPart.CustomXmlParts.FirstOrDefault(
					t =>
					{
						var partDoc = XDocument.Load(t.GetStream());
						var xmlNamespace = partDoc.Root;
						return xmlNamespace != null && xmlNamespace.Name.NamespaceName == ns;
					});
		}

		/// <summary>
		/// Returns an empty T when no part has T's namespace, so the result is never null.
		/// </summary>
		public static T GetCxml<T>(this WordprocessingDocument wp) where T : class, JalneTro.Shared.Document.ICxmlPart, new()
		{
			var docType = new T();
			string tagetNamespace = docType.GetNamespace();

			var existingCxmlPart = wp.FindCustomXmlPartByNamespace(tagetNamespace);
			if (existingCxmlPart != null)
			{
				return Shared.Helper.XmlHelper.DeserializeNotStrict<T>(existingCxmlPart.GetStream());
			}

			// Return an empty instance if no part was found
			return new T();
		}

		public static bool HasCxml<T>(this WordprocessingDocument wp) where T : class, JalneTro.Shared.Document.ICxmlPart, new()
		{
			var docType = new T();
			string tagetNamespace = docType.GetNamespace();

			var existingCxmlPart = wp.FindCustomXmlPartByNamespace(tagetNamespace);
			return existingCxmlPart != null;
		}

		/// <summary>
		/// A null stream is ignored. The stream must be seekable, because it is rewound before its
		/// whole content replaces the part. Nothing is saved here; the caller saves the document.
		/// </summary>
		public static void UpdateCxml(this WordprocessingDocument wp, string ns, Stream stream)
		{
			if (stream == null)
			{
				return;
			}

			var existingCxmlPart = wp.FindCustomXmlPartByNamespace(ns);
			if (existingCxmlPart == null)
			{
				existingCxmlPart = wp.MainDocumentPart.AddCustomXmlPart(CustomXmlPartType.CustomXml);
			}

			stream.Seek(0, SeekOrigin.Begin);
			existingCxmlPart.FeedData(stream);
		}

		public static void UpdateCxml<T>(this WordprocessingDocument wp, T customXmlPart)
			where T : JalneTro.Shared.Document.ICxmlPart
		{
			using (var writer = new MemoryStream())
			{
				using (var stringWriter = new System.Xml.XmlTextWriter(writer, System.Text.Encoding.UTF8))
				{
					Shared.Helper.XmlHelper.Serialize(stringWriter, customXmlPart);
					wp.UpdateCxml(customXmlPart.GetNamespace(), writer);
				}
			}
		}

		/// <summary>
		/// Runs the action over the main document first and then over XML alt-chunks. Only the
		/// alt-chunk pass reports a result, which carries a warning for each chunk that failed.
		/// </summary>
		public static JalneTro.Shared.NetStandard.Infrastructure.ExecutionResult UpdateAllContentsIncludingXmlAltChunks(this MainDocumentPart mainDocPart, Action<BodyRootWrapper> actionToPerform)
		{
			UpdateAllContents(mainDocPart, actionToPerform);

			return UpdateXmlAltChunks(mainDocPart, actionToPerform);
		}

		/// <summary>
		/// Visits the body, then every header part, then every footer part, calling the action once
		/// for each.
		/// </summary>
		public static void UpdateAllContents(MainDocumentPart mainDocPart, Action<BodyRootWrapper> actionToPerform)
		{
			actionToPerform(new BodyRootWrapper(mainDocPart.Document.Body));

			var headerParts = mainDocPart.HeaderParts;

			foreach (var headerPart in headerParts)
			{
				actionToPerform(new BodyRootWrapper(headerPart.Header));
			}

			foreach (var footerPart in mainDocPart.FooterParts)
			{
				actionToPerform(new BodyRootWrapper(footerPart.Footer));
			}
		}

		/// <summary>
		/// Only alt-chunks whose content type is exactly "application/xml" are treated as flat-OPC
		/// Word documents; other types are skipped. Inside each chunk, only its own body, headers
		/// and footers are updated, not any alt-chunks it contains.
		/// </summary>
		public static JalneTro.Shared.NetStandard.Infrastructure.ExecutionResult UpdateXmlAltChunks(MainDocumentPart mainDocPart, Action<BodyRootWrapper> actionToPerform)
		{
			var result =  JalneTro.Shared.NetStandard.Infrastructure.ExecutionResult.OK();
			
			// AltChunks in Body
			var parts = mainDocPart.AlternativeFormatImportParts;
			
			// Replace content of XML parts
			if (parts == null) return result;
			foreach (var part in parts.Where(part => part.ContentType.Equals("application/xml")))
			{
				try
				{
					XDocument xalt;
					using (var xmlStream = part.GetStream())
					{
						xmlStream.Position = 0;
						xalt = XDocument.Load(xmlStream);
					}

					// load Flat OPC from memory
					using (var opcStream = OpcHelper.FlatToOpc(xalt))
					{
						using (var d = WordprocessingDocument.Open(opcStream, true))
						{
							UpdateAllContents(d.MainDocumentPart, actionToPerform);

							// Saving writes the edited DOM into the package before it is converted
							// back to flat OPC; without it the edits would be lost.
							d.MainDocumentPart.Document.Save();

							// Save a new Flat OPC
							xalt = OpcHelper.OpcToFlatOpc(d.Package);
						}
					}

					// Save stream to Altchunk Part
					using (var output = new MemoryStream())
					{
						// Disabling formatting keeps the XML from gaining indentation whitespace.
						xalt.Save(output, SaveOptions.DisableFormatting);
						// Rewound because saving leaves the position at the end, and FeedData
						// reads from the current position.
						output.Position = 0;

						part.FeedData(output);
					}
				}
				catch (Exception exception)
				{
					var warningMessage = $"Error trying to manipulate potential XML AltChunk '{part.Uri}' as WordprocessingDocument.\nMessage: {exception.Message}";
					result.AddWarning(warningMessage, warningMessage);
				}
			}

			return result;
		}
		
		/// <summary>
		/// Gives the action one type for a body, header or footer. The constructors accept only
		/// these three elements.
		/// </summary>
		public class BodyRootWrapper
		{
			public OpenXmlElement BodyRoot { get; private set; }

			public BodyRootWrapper(DocumentFormat.OpenXml.Wordprocessing.Body body)
			{
				this.BodyRoot = body;
			}

			public BodyRootWrapper(DocumentFormat.OpenXml.Wordprocessing.Header header)
			{
				this.BodyRoot = header;
			}

			public BodyRootWrapper(DocumentFormat.OpenXml.Wordprocessing.Footer footer)
			{
				this.BodyRoot = footer;
			}
		}
	}
}
