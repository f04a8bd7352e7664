using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.Core;
using JalneTro.Core.Connect;
using JalneTro.Document;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Xunit;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace JalneTro.Tests
{
    public class DocumentOpeningTests
    {
        /// <summary>The service locator over the MEF container, as the bootstrapper sets it.</summary>

        /// <summary>
        /// A Word template created from a template ends in the commands the client runs for the list and the
        /// command line (DefaultProcess): the handler the program exports writes it to the temporary folder as a
        /// .dotx, which the shell opens as a new document. Where no program opens it, the chain reports that
        /// for the file.
        /// </summary>
        [Fact]
        public void ACreatedDocumentIsWrittenToTheTemporaryFolderAndOpenedByTheShell()
        {
            ServiceLocator.SetLocatorProvider(() => new MefLocator(new CompositionContainer(new TypeCatalog(typeof(DocumentHandler)))));
            byte[] data;
            using (var ms = new MemoryStream())
            {
                using (var doc = WordprocessingDocument.Create(ms, WordprocessingDocumentType.Template))
                    doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(new W.Run(new W.Text("Hello")))));
                data = ms.ToArray();
            }
            var templateId = Guid.NewGuid();
            var context = new ConnectCommandContext
            {
                Data = new ContentContainer(data, "Word Template"), Sender = SenderType.Word, IsTemplate = true, MetaTemplate = WordTemplate.ID,
                TemplateId = TemplateIds.Published(templateId), DocumentCreationResult = ExecutionResult.OK()
            };

            new ClientSideConnectCommander().Delegate(CommonCommands.UiDefaultCommands(), context);

            var file = Path.Combine(JalneTroEnvironment.CreateAndGetPathOfTemporaryTemplatingFolder(), templateId + ".dotx");
            try
            {
                Assert.Equal(data, File.ReadAllBytes(file));
                Assert.All(context.ConnectCommandResult.GetMessages(LogMessageType.Error), m => Assert.Equal(file, m.Context));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
