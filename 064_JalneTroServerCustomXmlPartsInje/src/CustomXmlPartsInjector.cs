using Microsoft.Practices.Prism.MefExtensions.Modularity;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.PowerPoint;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Server.CustomXmlPartsInjector.Resources;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace JalneTro.Server.CustomXmlPartsInjector
{
	/// <summary>
	/// This module injects CustomXml Parts into the open XML document. Implemented for word, excel and powerpoint.
	/// </summary>
	/// <seealso cref="JalneTro.Shared.DocumentFunction.BaseDocumentFunctionModule" />
	/// <seealso cref="JalneTro.Shared.DocumentFunction.IServerFunctionModule" />
	[ModuleExport("Server.CustomXmlPartsInjector", typeof(IServerFunctionModule))]
	[Export(typeof(IServerFunctionModule))]
	public class CustomXmlPartsInjector : BaseDocumentFunctionModule, IServerFunctionModule
	{
		/// <summary>
		/// The module name.
		/// </summary>
		public new const string ModuleName = "CustomXmlPartsInjector";

		/// <summary>
		/// Gets the ID for this module.
		/// </summary>
		/// <value>The ID.</value>
		/// <remarks> 
		/// This must be a fixed UUID value for the module and must be unique.
		/// On runtime, the module will be identified by this ID. 
		/// If the ID changes, the module will not be recognized anymore!
		/// </remarks>	
		public override Guid Id
		{
			// Also forms the "Arguments_{Id}" service key read in Execute, so changing it breaks
			// argument lookup as well as module recognition.
			get { return Guid.Parse("6f6430fe-6c11-41de-9f29-c29fef4de861"); }
		}

		/// <summary>
		/// Gets the name for this module.
		/// </summary>
		/// <value>The name.</value>
		public override string Name
		{
			get { return ModuleName; }
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public override string DisplayName
		{
			get { return Resources.Resources.DisplayName; }
		}

		/// <summary>
		/// Gets the font awesome icon.
		/// </summary>
		/// <value>The font awesome icon.</value>
		public override int FontAwesomeIcon
		{
			get { return 0xF1C9; }
		}

		/// <summary>
		/// Gets the description.
		/// </summary>
		/// <value>The description.</value>
		public override string Description
		{
			get { return Resources.Resources.Description; }
		}

		/// <summary>
		/// Gets the version.
		/// </summary>
		/// <value>The version.</value>
		public override string Version
		{
			get { return "1.0"; }
		}

		/// <summary>
		/// Gets the default configuration defined in the solution.
		/// This is used by design-time tools to provide an initial configuration.
		/// </summary>
		/// <value>The default configuration.</value>
		public override string DefaultConfiguration
		{
			get
			{
				return GetDefaultConfigurationFromResource("JalneTro.Server.CustomXmlPartsInjector.Configuration.defaultconfig.xml", true, typeof(CustomXmlPartsInjector));
			}
		}

		/// <summary>
		/// Gets the ID of the meta templates which are supported by the module.
		/// </summary>
		public override Guid[] MetaTemplateIds
		{
			get
			{
				// The module is only offered for these Word, Excel and PowerPoint meta templates.
				return new Guid[] { WordTemplate.ID, WordLayoutTemplate.ID, WordCampaignTemplate.ID, WordAddressCoverTemplate.ID, WordLabelTemplate.ID, ExcelTemplate.ID, PowerPointTemplate.ID };
			}
		}

		/// <summary>
		/// Executes this server function with the specified context, content and configuration.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="content">The content.</param>
		/// <param name="configuration">The configuration.</param>
		/// <returns>ExecutionResult.</returns>
		public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
		{
			//Get the command ("what todo" e.g. render, winnerdecide, distribute, econf, ...)
			string command = GetCommand(context);

			// An unknown or missing command still returns OK, so the rest of the pipeline keeps
			// running.
			if (command == null)
			{
				//if this module is not called within a known context
				Trace.TraceWarning(Name + ": Missing command");
				return ExecutionResult.OK();
			}

			switch (command)
			{
				case "InitialData":
				case "SilentInitialData":
					// The service key is derived from Id, so the caller must register the
					// arguments under the same Id. If the arguments are absent, args is null and
					// the configuration is used instead.
					var args = context.GetService<XElement>($"Arguments_{Id}");
					return DoWork(content, args, GetCurrentConfiguration(configuration));
				default:
					//if this module is not called within a known context
					Trace.WriteLine(Name + ": Command '" + command + "' not handled");
					return ExecutionResult.OK();
			}
		}

		protected ExecutionResult DoWork(TemplatePipeline.ContentContainer content, XElement connectArguments, string configuration)
		{
			// Null content is treated as nothing to do rather than as an error.
			if (content.IsNull())
			{
				return ExecutionResult.OK();
			}

			Trace.TraceInformation("CustomXmlPartInjector DoWork invoked...");

			//Extract it from the args or the configuration
			var parts = new List<XElement>();
			// Arguments take precedence over the configuration. If arguments are present but hold
			// no Part, the configuration is not consulted, and the step ends with the no-parts
			// warning.
			if (connectArguments != null)
			{
				//Get the parts param the connect send us
				parts = connectArguments.XPathSelectElements("//Part").ToList<XElement>();
			}
			else if (!string.IsNullOrWhiteSpace(configuration))
			{

				//Extract all parts from the configuration
				parts = XElement.Parse(configuration).XPathSelectElements("//Part").ToList<XElement>();
			}

			//Insert all the parts into the document, if there are any
			if (!parts.Any())
			{
				var errorMessageShort = "CustomXmlPartInjector couldn't find any parts, nothing is added to the document.";
				// The step still succeeds and the document is left unchanged. The warning is the
				// only trace that no parts were found.
				return ExecutionResult.OK().AddWarning(errorMessageShort, errorMessageShort);
			}

			OpenXmlDocument.InsertCustomXmls(content, parts);

			return ExecutionResult.OK();
		}
	}

	/// <summary>
	/// This class contains functions for inserting the custom parts into the open xml documents
	/// </summary>
	public static class OpenXmlDocument
	{
		/// <summary>
		/// Generates the an unicode memory stream from the input string.
		/// </summary>
		/// <param name="s">The s.</param>
		/// <returns></returns>
		private static Stream GenerateStreamFromString(string s)
		{
			var stream = new MemoryStream();
			// The default StreamWriter encoding is UTF-8 without a byte order mark. The writer is
			// left undisposed because disposing it would also close the stream being returned.
			var writer = new StreamWriter(stream);
			writer.Write(s);
			writer.Flush();
			// Rewinds the stream so the consumer reads from the start. Without this it would read
			// nothing after the write.
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Extracts the inner XML from a custom part.
		/// </summary>
		/// <param name="part">The part.</param>
		/// <returns></returns>
		private static string ExtractInnerXmlFromPart(XElement part)
		{
			XmlReader reader = part.CreateReader();
			reader.MoveToContent();
			// Only the content of the Part element is returned, not the Part tag itself. For
			// example, <Part><a/></Part> yields "<a/>". An empty Part yields an empty string, and
			// several children yield several sibling roots in one string.
			return reader.ReadInnerXml();
		}

		/// <summary>
		/// Inserts the custom XMLS into an open xml document by using the xml parts element.
		/// </summary>
		/// <param name="content">The content.</param>
		/// <param name="elements">The elements.</param>
		public static void InsertCustomXmls(TemplatePipeline.ContentContainer content, List<XElement> elements)
		{
			//Get the store of the CustomXmlParts
			ICustomXmlStore excelDocument = content.GetCurrentTemplateData<ICustomXmlStore>(true);

			//For each xml part element we extract the inner content and insert it as new part
			foreach (XElement element in elements)
			{
				using (var stream = GenerateStreamFromString(ExtractInnerXmlFromPart(element)))
				{
					// Parts are added one call per element, in the order of the list.
					excelDocument.UpdateOrCreateCustomXmlPart(null, stream);
				}
			}

			//Write back the custom xml parts to the content
			content.SetCurrentTemplateData(excelDocument);
		}
	}


	//Class that represents a custom xml part
	public class Part
	{
		[XmlAnyAttribute]
		public string Data { get; set; }
	}
}
