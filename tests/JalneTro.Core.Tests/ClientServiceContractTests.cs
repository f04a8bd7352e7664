using System;
using System.IO;
using System.Linq;
using System.ServiceModel.Description;
using JalneTro.Core.Interfaces;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class ClientServiceContractTests
    {
        /// <summary>
        /// An add-in's command as it crosses the pipe to the client: its arguments through the serializer that WCF
        /// builds from the contract for CommandDelegate.
        /// </summary>
        [Fact]
        public void TheArgumentsOfACommandCrossThePipe()
        {
            var container = new WordProcessingDocContainer(DocumentFunctionModuleRegisterTests.Docx());
            var documentPart = new JalneTroDocumentPart { Id = Guid.NewGuid() };
            container.UpdateOrCreateCustomXmlPart(documentPart);
            var contacts = new JalneTroContactsPart();
            contacts.Contacts.Add(new ContactItem { Id = "1" });
            container.UpdateOrCreateCustomXmlPart(contacts);
            var args = new DocumentFunctionArgs { Sender = SenderType.Word, Commands = new[] { "ChangeRecipientAddress" }, TemplateId = TemplateIds.Published(Guid.NewGuid()), DocumentData = container.ToArray() };

            var operation = ContractDescription.GetContract(typeof(IJalneTroClientService)).Operations.Find(nameof(IJalneTroClientService.CommandDelegate));
            var parameter = operation.Messages[0].Body.Parts.Single();
            var serializer = new DataContractSerializerOperationBehavior(operation).CreateSerializer(parameter.Type, parameter.Name, parameter.Namespace, operation.KnownTypes);
            var stream = new MemoryStream();
            serializer.WriteObject(stream, args);
            stream.Position = 0;
            var received = (IDocumentFunctionArgs)serializer.ReadObject(stream);

            Assert.Equal(args.Commands, received.Commands);
            Assert.Equal(args.TemplateId, received.TemplateId);
            Assert.Equal(args.DocumentData, received.DocumentData);
            Assert.Equal(documentPart.Id, received.GetCxml<JalneTroDocumentPart>().Id);
            Assert.Equal("1", received.GetCxml<JalneTroContactsPart>().Contacts.Single().Id);
        }
    }
}
