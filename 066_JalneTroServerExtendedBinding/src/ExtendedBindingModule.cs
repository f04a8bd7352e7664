using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Server.ExtendedBinding.Resources;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.Server.ExtendedBinding
{
	/// <summary>
	/// ExtendedBindingModule is a Module that transforms extended binding controls.
	/// </summary>
	[ModuleExport("Server.ExtendedBinding", typeof(IServerFunctionModule))]
	[Export(typeof(IServerFunctionModule))]
	public class ExtendedBindingModule : BaseDocumentFunctionModule, IServerFunctionModule
	{
		public const string ModuleName = "ExtendedBinding";

		#region Configuration

		/// <summary>
		/// Module's unique ID
		/// </summary>
		public override Guid Id { get { return Guid.Parse("7E98C4CF-2D9E-42C6-A0F3-D2F1B05f5057"); } }

		/// <summary>
		/// Module's Name
		/// </summary>
		public override string Name { get { return ModuleName; } }

		/// <summary>
		/// FontAwesome Icon
		/// </summary>
		public override int FontAwesomeIcon { get { return 0xF0C1; } }

		/// <summary>
		/// Display Name
		/// </summary>
		public override string DisplayName { get { return Resources.Resources.DisplayName; } }

		/// <summary>
		/// Description
		/// </summary>
		public override string Description { get { return Resources.Resources.Description; } }

		/// <summary>
		/// Version
		/// </summary>
		public override string Version { get { return "1.0"; } }

		/// <summary>
		/// Supported Template Ids
		/// </summary>
		public override Guid[] MetaTemplateIds
		{
			get
			{
				return new[] { WordTemplate.ID, WordVirtualTemplate.ID, WordStyleTemplate.ID, WordLayoutTemplate.ID, WordLabelTemplate.ID, WordAddressCoverTemplate.ID };
			}
		}

		/// <summary>
		/// Default Configuration
		/// </summary>
		public override string DefaultConfiguration
		{
			get { return GetDefaultConfigurationFromResource("JalneTro.Server.ExtendedBinding.Configuration.defaultconfig.xml"); }
		}

		/// <summary>
		///  Execute the Document function
		/// </summary>
		/// <param name="context">TemplatePipeline CreationContext</param>
		/// <param name="content">ContentContainer</param>
		/// <param name="configuration">Xml configuration</param>
		/// <returns>ExecutionResult</returns>
		public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
		{
			ExecutionResult result = ExecutionResult.OK();

			// Only the four commands listed below run the transformation. A missing command is
			// traced as a warning, while any other command is only traced and the result stays OK.
			string command = GetCommand(context);

			if (command == null)
			{
				Trace.TraceWarning(Name + ": Missing command");
			}
			else
			{
				switch (command)
				{
					case "InitialData":
					case "SilentInitialData":
					case "DesignData":
					case "ConnectUpdate":
						result.Merge(DoWork(content, GetCurrentConfiguration(configuration)), string.Empty);
						break;

					default:
						Trace.WriteLine(Name + $": Command '{command}' not handled");
						break;
				}
			}

			return result;
		}

		#endregion Configuration

		protected ExecutionResult DoWork(TemplatePipeline.ContentContainer content, string configuration)
		{
			var result = ExecutionResult.OK();

			var xDoc = result.MergeAndReturnValue(CreateXDocument(configuration, false), string.Empty);
			// A configuration that does not parse leaves the document untouched. Any problems have
			// already been merged into the result.
			if (xDoc?.Root == null)
			{
				return result;
			}

			var wordProcessingDoc = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
			var extendedBindingPart = wordProcessingDoc.GetCustomXmlPart<JalneTroExtendedBindingPart>() ?? new JalneTroExtendedBindingPart();
			// The current configuration replaces any stylesheet already stored in the document, so
			// every binding is transformed with this configuration.
			extendedBindingPart.StyleSheet = xDoc.Root;

			// convert openxml to flatOpc, which is represented in an xml structure.
			var flatOpcContent = OpcHelper.OpcToFlatOpc(wordProcessingDoc.Document.Package);

			// Search all extended binding elements and transform ExtendedBinding's Body
			flatOpcContent = result.MergeAndReturnValue(SearchExtendedBindingControlsAndInvokeTransform(flatOpcContent, extendedBindingPart), string.Empty);
			// The inserted content may repeat the same identifiers in several places, so
			// identifiers are renumbered from 1 before the package is rebuilt.
			flatOpcContent.UpdateIds(1);

			using (var outputStream = new MemoryStream())
			{
				OpcHelper.FlatToOpc(flatOpcContent, outputStream);

				// Save the data to the stream
				outputStream.Position = 0;
				content.SetCurrentTemplateData(outputStream.ToArray());
				// The old container is disposed only after the rebuilt bytes are stored. The
				// container is then reopened from those bytes, so the custom XML part is written
				// into the new package rather than the discarded one.
				wordProcessingDoc.Dispose();

				wordProcessingDoc = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);
				wordProcessingDoc.UpdateOrCreateCustomXmlPart(extendedBindingPart);
				content.SetCurrentTemplateData(wordProcessingDoc);
			}

			return result;
		}

		/// <summary>
		/// Search root document for ExtendedBindingControls and transform the (s)wDocument child elements.
		/// </summary>
		/// <param name="xDoc">The root document.</param>
		/// <param name="extendedBindingPart">the JalneTroExtendedBindingPart</param>
		/// <returns>a transformed xml element</returns>
		public ExecutionResult<XDocument> SearchExtendedBindingControlsAndInvokeTransform(XDocument xDoc, JalneTroExtendedBindingPart extendedBindingPart)
		{
			var result = ExecutionResult.OK();

			var nsManager = XmlHelper.CreateNamespaceManager();

			// Search all structured document tags (sdt) with an extended binding
			var extendedBindingControls = xDoc.XPathSelectElements("//w:sdt[w:sdtPr/w:tag/@w:val != '']", nsManager).ToList();

			var valName = XName.Get("val", nsManager.LookupNamespace("w") ?? string.Empty);

			foreach (var extendedBinding in extendedBindingPart.ExtendedBindings)
			{
				XElement newXElement = null;

				// Filter all extendedBinding controls by extendedBinding.Tag
				var tag = extendedBinding.Tag;

				// A control matches when any of its w:tag elements has a w:val equal to the
				// binding's tag. Controls with an empty tag were already excluded by the search
				// above.
				foreach (var item in extendedBindingControls.Where(t => t.XPathSelectElements("w:sdtPr/w:tag", nsManager).Any(tagElement => (string)tagElement.Attribute(valName) == tag)))
				{
					// The parent of the element is w:sdtContent
					var parent = item.XPathSelectElement("w:sdtContent", nsManager);

					// Transform the body on demand e.g once
					if (newXElement == null)
					{
						// The whole document, not only the control, is the transformation input. A
						// tag's body is transformed only once, and that one result is then used
						// for every control carrying the tag.
						newXElement = result.MergeAndReturnValue(TransformBody(xDoc.ToString(), extendedBinding.Body, extendedBindingPart), string.Empty);
					}

					// Replace the parent with the transformed xml element
					parent.ReplaceWith(newXElement);

					// Delete placeholder element

					var showingPlcHdrs = item.XPathSelectElements("w:sdtPr/w:showingPlcHdr", nsManager);
					foreach (var showingPlcHdr in showingPlcHdrs)
					{
						showingPlcHdr.Remove();
					}
				}
			}

			return result.WithValue(xDoc);
		}

		#region xsl transformation of ExtendedBiding control's body

		/// <summary>
		/// Use default and current document's stylesheets to combine an xsl transformation.
		/// </summary>
		/// <param name="styleSheet">the current stylesheet</param>
		/// <param name="body">the extended bindings body</param>
		/// <returns>an xml document with combination of defaultStyleSheet and current styleSheet</returns>
		internal static XDocument CombineXslMarkupFromSanitizedStyleSheetAndBody(string styleSheet, string body)
		{
			// Turns a doubly escaped newline reference back into a single character reference
			// before parsing, so the parsed stylesheet holds a real newline and not the literal
			// text "&#x0A;".
			styleSheet = styleSheet.Replace("&amp;#x0A;", "&#x0A;");

			// The stylesheet carries the "{0}" marker where the control's body goes. Every
			// occurrence is replaced, and the body text is inserted unescaped, so it has to be
			// well-formed markup that fits that position.
			styleSheet = styleSheet.Replace("{0}", body);

			// double the xsl actions like if, body and remove to support nested xsl elements
			styleSheet = styleSheet.Replace("{", "{{").Replace("}", "}}");

			var combinedStyleSheet = XDocument.Parse(styleSheet, LoadOptions.PreserveWhitespace);

			var nsManager = XmlHelper.CreateNamespaceManager();

			// remove the sdtPr/id to avoid duplicate identifiers in the main document part
			var notNeededId1Elements = combinedStyleSheet.XPathSelectElements("//xsl:template//w:sdt/w:sdtPr/w:id", nsManager).ToList();
			foreach (var element in notNeededId1Elements)
			{
				element.Remove();
			}

			return combinedStyleSheet;
		}

		/// <summary>
		/// Transform the certain body node into an xml documant which follows a wordML scheme. Description see https://docs.microsoft.com/en-us/office/open-xml/word-processing
		/// </summary>
		/// <param name="wordMl">the body content</param>
		/// <param name="body">the body xml object</param>
		/// <param name="dataPart">the extended binding data part defining the styleSheet (xsl definition, stored in meta template)</param>
		/// <returns>a transformed body xml document</returns>
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "xslt and stringReader disposed.")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502: Avoid excessive complexity", Justification = "Refactoring not required.")]
		public ExecutionResult<XElement> TransformBody(string wordMl, XElement body, JalneTroExtendedBindingPart dataPart)
		{
			var result = ExecutionResult.OK();

			// default value, if transformation fails we at least get the body
			var xtransform = body;

			// DataPart is good.
			if (dataPart != null)
			{
				var xmlReaderSettings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };

				StringBuilder stringBuilder = new StringBuilder();
				var transformed = false;

				using (XmlWriter writer = XmlWriter.Create(stringBuilder))
				{
					try
					{
						// do we have a styleSheet?
						if (dataPart.StyleSheet != null)
						{
							var xsl = dataPart.StyleSheet.ToString();
							var xml = body.ToString();

							// combine two xml fragments to a whole xsl file
							var styleXml = CombineXslMarkupFromSanitizedStyleSheetAndBody(xsl, xml);

							// do transfomations with xml document reader
							XmlReader reader = styleXml.CreateReader();

							XslCompiledTransform xslt = new XslCompiledTransform();

							// missing importfiles e.g.relationships, documents, xsl will be ignored at this time by the feature "StyleSheetInstalled".
							XslCompiledTransformExtension.SafeLoadWithEmbeddedImportFiles(xslt, reader);

							// Fragment conformance lets the serialized document text be read
							// without an XML declaration.
							XmlReader xmlReader = XmlReader.Create(new StringReader(wordMl), xmlReaderSettings);

							// transform the document into the wordml structure of the body
							xslt.Transform(xmlReader, writer);
							// Set only after Transform returns, so output from a transformation
							// that failed partway through is never parsed.
							transformed = true;
						}
						else
						{
							var message = "Document::TransformBody DocumentFunction 'ExtendedBinding' is missing";
							result.AddWarning(message, message);
						}
					}
					catch (Exception e)
					{
						var message = "Document::TransformBody Exception: " + e.ToMessageStack();
						result.AddWarning(message, message);
					}
				}

				// create transformed node from StringBuilder. resolve escaped xsl control characters
				if (transformed)
				{
					// Undoes the brace doubling applied before the stylesheet was parsed, so "{{"
					// and "}}" in the output become single braces again. The output must be one
					// well-formed element, otherwise XElement.Parse throws here, outside the try
					// block.
					xtransform = XElement.Parse(stringBuilder.Replace("{{", "{").Replace("}}", "}").ToString());
				}
			}

			return result.WithValue(xtransform);
		}

		#endregion xsl transformation of ExtendedBiding control's body
	}
}
