using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.DocumentEngine.PipelineComponents;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;

namespace JalneTro.Server.Scripts.Tests
{
    public class ScriptsTests
    {
        private const string Greeting =
            "<CustomDataNode id='Greeting'><Line><Text>Dear</Text><Element id='Contact.Recipient.Selected.Person.LastName' prefix=' '/></Line></CustomDataNode>";

        /// <summary>
        /// Runs the module's scripts the way the engine does: composed through MEF, then through the scripting step over a .docx.
        /// </summary>
        private static (ExecutionResult Result, XElement Content) Run(string configuration)
        {
            string docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph()));
                }

                var container = new WordProcessingDocContainer(stream.ToArray());
                container.UpdateOrCreateCustomXmlPart(new JalneTroDocumentPart
                {
                    Content = XElement.Parse("<DataModel><Contact><Text id='Contact.Recipient.Selected.Person.LastName'>Muster</Text></Contact></DataModel>")
                });
                docx = Convert.ToBase64String(container.ToArray());
            }

            var content = new ContentContainer(Convert.FromBase64String(docx), "Word Template");
            var context = new CreationContext(null, PipelineVersion.V2);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" } });
            var module = new CompositionContainer(new AssemblyCatalog(typeof(ScriptsModule).Assembly)).GetExportedValues<IServerFunctionModule>().OfType<ScriptsModule>().Single();
            var step = new LegacyScriptingChainStep(new[] { Tuple.Create<IDocumentFunctionModule, string>(module, configuration) });

            var result = step.Execute(context, content);

            return (result, content.GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>().Content);
        }

        private static string Value(XElement content, string id) => (string)content.XPathSelectElement("//Scripting/*[@id='CustomElements." + id + "']");

        [Fact]
        public void ScriptOfTheConfigurationWritesItsNodesIntoTheDocumentData()
        {
            var (result, content) = Run("<Configuration><Script version='2'>" + Greeting + "</Script></Configuration>");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType());
            Assert.Equal("Dear Muster", Value(content, "Greeting"));
        }

        [Theory]
        [InlineData("1", "")]
        [InlineData("2", "Dear Muster")]
        public void ScriptBuiltOnAnotherScriptNeedsASecondRun(string depth, string expected)
        {
            var (_, content) = Run("<Configuration><Script version='2' depth='" + depth + "'>" + Greeting +
                "<CustomDataNode id='Copy'><Line><Element id='CustomElements.Greeting'/></Line></CustomDataNode></Script></Configuration>");

            // An empty node is written as a non-breaking space.
            Assert.Equal(expected, Value(content, "Copy").Trim('\u00A0'));
        }

        [Fact]
        public void ConfigurationWithoutScriptLeavesTheDocumentData()
        {
            var (_, content) = Run("<Configuration />");

            Assert.Null(content.XPathSelectElement("//Scripting/*"));
        }
    }
}
