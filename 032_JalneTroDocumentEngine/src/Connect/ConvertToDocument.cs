/*
 * Turns the current template bytes into a regular document of the sender's Office type. The bytes
 * are copied into a growable stream, opened as the matching Open XML package, switched from
 * template to document type, and read back out. Execute stores the returned bytes in every case
 * but clears IsTemplate only when the result is OK.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

using JetBrains.Annotations;

namespace JalneTro.DocumentEngine.Connect
{
    using System.Collections.Generic;
    using System.IO;

    using JalneTro.DocumentEngine.Helpers;
    using JalneTro.Shared.Connect;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.NetStandard.Infrastructure;

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [PublicAPI]
    public class ConvertToDocument : IConnectCommand
    {
        public string Name => "ConvertToDocument";

        public IList<SettingValue> Parameters { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            var overallResult = ExecutionResult.OK();

            var current = overallResult.MergeAndReturnValue(CreateDocumentFromTemplate(context.Data.GetCurrentTemplateData<byte[]>(), context.Sender));
            // Stored before the result check, so on the unknown-sender warning the unchanged copy
            // replaces the data.
            context.Data.SetCurrentTemplateData(current);
            if (overallResult.GetResultType(true) == ExecutionResultType.OK)
            {
                context.IsTemplate = false;
            }

            return overallResult;
        }

        private static ExecutionResult<byte[]> CreateDocumentFromTemplate(byte[] inputTemplate, SenderType sender)
        {
            var result = ExecutionResult.OK();

            using (var templateStream = new MemoryStream(inputTemplate))
            using (var documentStream = new MemoryStream((int)templateStream.Length))
            {
                templateStream.Position = 0;
                var chunk = new byte[2048];

                var buflen = chunk.Length;
                int bytesread;
                // Copies the template in 2048-byte chunks until Read returns 0.
                while ((bytesread = templateStream.Read(chunk, 0, buflen)) != 0)
                {
                    documentStream.Write(chunk, 0, bytesread);
                }

                // Rewound so the package is opened from the start of the copied bytes.
                documentStream.Position = 0;

                switch (sender)
                {
                    case SenderType.Word:
                        // Disposing the package at the end of the using block saves the type
                        // change into documentStream before ToArray reads it.
                        using (var document = WordprocessingDocument.Open(documentStream, true))
                        {
                            document.ChangeDocumentType(WordprocessingDocumentType.Document);
                        }

                        break;

                    case SenderType.PowerPoint:
                        using (var document = PresentationDocument.Open(documentStream, true))
                        {
                            document.ChangeDocumentType(PresentationDocumentType.Presentation);
                        }

                        break;

                    case SenderType.Excel:
                        using (var document = SpreadsheetDocument.Open(documentStream, true))
                        {
                            document.ChangeDocumentType(SpreadsheetDocumentType.Workbook);
                        }

                        break;

                    default:
                        // For any other sender the bytes come back as an unmodified copy, together
                        // with a warning.
                        result.AddWarning("ConvertTemplateToDocument", $"ConvertTemplateToDocument: Unknown document type {sender}");
                        break;
                }

                return result.WithValue(documentStream.ToArray());
            }
        }
    }
}
