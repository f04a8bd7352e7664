/*
 * Makes the fields of a Word document get refreshed. When the type parameter equals "jalnetro" in
 * any case, the bytes are loaded into DocIO, fields and table of contents are updated at once, and
 * the result is saved back as docx, or dotx for templates. Otherwise the OpenXml settings part
 * gets exactly one UpdateFieldsOnOpen element set to true, so Word updates the fields when the
 * file is opened. Empty data returns OK with a warning.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Connect;
using JalneTro.Shared.NetStandard.Infrastructure;

using Syncfusion.DocIO;
using Syncfusion.DocIO.DLS;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using WordprocessingDocument = DocumentFormat.OpenXml.Packaging.WordprocessingDocument;

namespace JalneTro.DocumentEngine.Connect
{
	/// <summary>
	/// Makes Word refresh fields on open, or with type "jalnetro" updates the fields and table of
	/// contents now with DocIO.
	/// </summary>
	public class UpdateFieldsOnOpen : IConnectCommand
	{
		public string Name => nameof(UpdateFieldsOnOpen);
		public IList<SettingValue> Parameters { get; set; }

		public ExecutionResult Execute(ConnectCommandContext context)
		{
			if (!context.Data.IsNull())
			{
				bool type2003 = false;
				// Keys are compared ignoring case, so "Type" and "type" together make
				// SingleOrDefault throw.
				var type = Parameters.SingleOrDefault(x => x.Key.ToLowerInvariant() == "type");
				if (type != null && type.Value.ToLowerInvariant() == "jalnetro")
				{
					type2003 = true;
				}

				var data = context.Data.GetCurrentTemplateData<byte[]>();

				if (type2003)
				{
					var document = new WordDocument(new MemoryStream(data));
					document.UpdateDocumentFields();
					document.UpdateTableOfContents();

					// Templates are saved as dotx so they stay templates after the round trip
					// through DocIO.
					FormatType formatType = FormatType.Docx;
					if (context.IsTemplate)
					{
						formatType = FormatType.Dotx;
					}

					using (var ms = new MemoryStream())
					{
						document.Save(ms, formatType);
						context.Data.SetCurrentTemplateData<byte[]>(ms.ToArray());
					}

					return ExecutionResult.OK();
				}

				return UpdateFieldsOnOpenWork(context.Data);
			}

			return ExecutionResult.OK().AddWarning(nameof(UpdateFieldsOnOpen), "No data found");
		}

		/// <summary>
		/// Reads the current data as an OpenXml WordprocessingDocument. Without a settings part it
		/// changes nothing and returns OK with a warning.
		/// </summary>
		private static ExecutionResult UpdateFieldsOnOpenWork(ContentContainer content)
		{
			WordProcessingDocContainer wordContentContainer = content.GetCurrentTemplateData<WordProcessingDocContainer>();
			WordprocessingDocument wordDocument = wordContentContainer.Document;

			var settingsPart = wordDocument.MainDocumentPart.GetPartsOfType<DocumentSettingsPart>().FirstOrDefault();
			if (settingsPart == null)
				return ExecutionResult.OK().AddWarning(nameof(UpdateFieldsOnOpen), "No settings found");

			// Existing flags are removed first, so exactly one element remains after the prepend
			// below.
			settingsPart.Settings.RemoveAllChildren<DocumentFormat.OpenXml.Wordprocessing.UpdateFieldsOnOpen>();

			var updateFieldsOnOpen = new DocumentFormat.OpenXml.Wordprocessing.UpdateFieldsOnOpen() { Val = true };
			settingsPart.Settings.PrependChild(updateFieldsOnOpen);
			settingsPart.Settings.Save();
			wordDocument.MainDocumentPart.Document.Save();

			// OpenXML Synchronization
			//Syncfusion only reflects the changes to the OpenXmlWordDocument after calling Save,
			//reflection the changes to the stream requires a call to Flush aswell
			wordDocument.Package.Flush();

			content.SetCurrentTemplateData(wordContentContainer);

			return ExecutionResult.OK();
		}
	}
}
