/*
 * Runs when a "DocumentSaved" command arrives. It flattens the saved Word package into one Flat
 * OPC XML tree, runs the configured XSLT over it with the connect arguments as a parameter, and
 * deserializes the output into an Extractor. If that Extractor's settings allow it, the first
 * content node is written to a file through the injected IFileSystem. Every path returns an OK
 * result. Problems are only traced or attached as warnings and infos.
 */
using System.ComponentModel.Composition;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using System.Xml.Xsl;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;
using Formatting = System.Xml.Formatting;
using JalneTro.Extractor.Resources;

namespace JalneTro.Extractor
{
	[ModuleExport("Extractor", typeof(IFunctionModule))]
	[Export(typeof(IFunctionModule))]
	public class ExtractorModule : BaseDocumentFunctionModule
	{
		#region JalneTroModuleBase

		public const string ModuleName = "Extractor";

		private readonly IFileSystem _fileSystem;

		/// <summary>
		/// The parameterless constructor works on the real disk through FileSystem.
		/// </summary>
		public ExtractorModule() : this(new FileSystem())
		{
		}

		public ExtractorModule(IFileSystem fileSystem)
		{
			_fileSystem = fileSystem;
		}

		public override Guid Id => Guid.Parse("8706abc9-570c-4585-a24d-e5c95f63b6df");

		public override string Name => ModuleName;

		public override string DisplayName => Resources.Resources.DisplayName;

		public override string Description => Resources.Resources.Description;

		public override string Version => "1.0";

		public override int FontAwesomeIcon => 61636;

		public override Guid[] MetaTemplateIds =>
			new Guid[]
			{
				WordTemplate.ID,
				WordLayoutTemplate.ID,
				WordStyleTemplate.ID,
				WordVirtualTemplate.ID
			};

		public override string DefaultConfiguration => GetDefaultConfigurationFromResource(
			"JalneTro.Extractor.Configuration.defaultconfig.xml");

		public override ExecutionResult Execute(TemplatePipeline.CreationContext context,
			TemplatePipeline.ContentContainer content,
			string configuration)
		{
			var command = GetCommand(context);
			// A missing command is only traced, and the result is still OK.
			if (command == null)
			{
				Trace.TraceWarning($"{Name}: Missing command");
				return ExecutionResult.OK();
			}

			switch (command)
			{
				case "DocumentSaved":
					// The arguments are looked up under a key built from this module's Id, so each
					// module reads only its own arguments.
					DoWork(
						content,
						context.GetService<XElement>($"Arguments_{Id}"),
						context.GetService<IDocumentFunctionArgs>().FileName,
						GetCurrentConfiguration(configuration));
					break;

				default:
					Trace.WriteLine($"{Name}: Command '{command}' not handled");
					break;
			}

			return ExecutionResult.OK();
		}

		private void DoWork(TemplatePipeline.ContentContainer content, XElement connectArguments, string fileName, string configuration)
		{
			if (content.IsNull())
			{
				return;
			}

			var wordPackageContainer = content.GetCurrentTemplateData<WordProcessingDocContainer>(true);

			var documentPart = wordPackageContainer.GetCustomXmlPart<JalneTroDocumentPart>();
			// No file is produced for documents without the custom part or for documents bound in
			// EditTemplate mode.
			if (documentPart == null || documentPart.BindingMode == JalneTroDocumentModeEnum.EditTemplate)
			{
				return;
			}

			// Converting to Flat OPC gives the stylesheet every package part in a single
			// XDocument.
			var extractor = Transform(wordPackageContainer.Document.Package.OpcToFlatOpc(), connectArguments, configuration);
			// Null means the document was null or the transform or deserialization threw.
			if (extractor != null)
			{
				WriteFileIfNeeded(extractor, fileName);
			}
		}

		/// <summary>
		/// Joins each Value descendant that has a key attribute into "key|type:value" pairs
		/// separated by ';', with the type defaulting to string. Values without a key are skipped.
		/// For example, &lt;Value key="Id" type="int"&gt;5&lt;/Value&gt; and &lt;Value
		/// key="Name"&gt;Ann&lt;/Value&gt; give "Id|int:5;Name|string:Ann" once the trailing ';' is
		/// trimmed. With no keyed values the result is "".
		/// </summary>
		private static object GetConnectArgs(XElement arguments)
		{
			var builder = "";

			foreach (var value in arguments.Descendants("Value"))
			{
				var keyAttribute = value.Attribute("key");
				var type = value.Attribute("type");
				var dataType = type?.Value ?? "string";

				if (keyAttribute != null)
				{
					builder += keyAttribute.Value + "|" + dataType + ":" + value.Value + ";";
				}
			}

			return builder.TrimEnd(';');
		}

		#endregion

		public Extractor Transform(XDocument document, XElement connectArgs, string configuration)
		{
			if (document != null)
			{
				Trace.TraceInformation("Start Transformation from Extractor");
				try
				{
					var xslt = new XslCompiledTransform();
					// The configuration string is the XSLT stylesheet text itself.
					xslt.SafeLoadWithEmbeddedImportFiles(new XmlTextReader(new StringReader(configuration)));
					var xmlSourceDoc = document.CreateReader();
					var output = new StringWriter();
					var args = new XsltArgumentList();

					var connectArgsResult = connectArgs != null ? GetConnectArgs(connectArgs) : "";
					// The parameter is named ConnectArgs in the empty namespace and is an empty
					// string when there are no arguments.
					args.AddParam("ConnectArgs", "", connectArgsResult);

					xslt.Transform(xmlSourceDoc, args, output);
					output.Flush();

					Trace.TraceInformation("End Transformation Extractor");

					// Any exception from loading, transforming or deserializing is caught below,
					// traced, and turned into null.
					return XmlHelper.DeserializeNotStrict<Extractor>(output.ToString());
				}
				catch (Exception ex)
				{
					Trace.TraceError("Transformation from Extractor failed: {0}, {1}", ex.ToMessageStack(), ex.ToFullStackTrace());
					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Checks in order: null settings give a warning, a blank path gives an info, an inactive
		/// extractor gives an info, and otherwise the file is written. Every outcome carries an OK
		/// status.
		/// </summary>
		public ExecutionResult WriteFileIfNeeded(Extractor extractor, string documentFileName)
		{
			if (extractor.Settings == null)
			{
				return ExecutionResult.OK()
					.AddWarning("Extractor settings are null", "Extractor settings are null");
			}

			if (string.IsNullOrWhiteSpace(extractor.Settings.Path))
			{
				return ExecutionResult.OK()
					.AddInfo("Extractor path is not set.", "Extractor path is not set.");
			}

			if (extractor.Settings.Active)
			{
				try
				{
					var path = extractor.Settings.Path;
					// The path "." means next to the document with the same base name. For
					// example, C:\Docs\Report.docx with Extension "xml" becomes
					// C:\Docs\Report.xml.
					if (path == ".")
					{
						path = Path.GetDirectoryName(documentFileName) + "\\" + Path.GetFileNameWithoutExtension(documentFileName);
					}

					// Only the first child node is written. Nothing is written if FileContent has
					// no child elements, yet OK is still returned.
					if (extractor.FileContent.HasElements)
					{
						var content = extractor.FileContent.FirstNode.ToString();

						if (!string.IsNullOrEmpty(extractor.Settings.Extension))
						{
							path = path + "." + extractor.Settings.Extension;
						}

						// The Hidden flag is cleared first because overwriting a hidden file with
						// WriteAllText fails on Windows.
						if (_fileSystem.File.Exists(path))
						{
							var fileInfo = _fileSystem.FileInfo.FromFileName(path);
							if (fileInfo.Attributes.HasFlag(FileAttributes.Hidden))
							{
								fileInfo.Attributes &= ~FileAttributes.Hidden;
							}
						}

						var directoryPath = _fileSystem.Path.GetDirectoryName(path);
						// Missing parent directories are created so that the write does not fail.
						if (!_fileSystem.Directory.Exists(directoryPath))
						{
							_fileSystem.Directory.CreateDirectory(directoryPath);
						}

						_fileSystem.File.WriteAllText(path, content);

						if (extractor.Settings.Hidden)
						{
							// SetAttributes replaces all attributes, leaving Hidden as the only
							// one set.
							_fileSystem.File.SetAttributes(path, FileAttributes.Hidden);
						}
					}

					return ExecutionResult.OK();
				}
				catch (Exception ex)
				{
					// Write failures become warnings rather than errors.
					string message = $"Extractor couldn't write file: {ex.Message}";
					return ExecutionResult.OK()
						.AddWarning(message, message);
				}
			}

			return ExecutionResult.OK()
				.AddInfo("Extractor is inactive.", "Extractor path is inactive");
		}
	}
}
