using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Documents;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.QRCodeGenerator.Data;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;
using QRCode = JalneTro.QRCodeGenerator.Data.QRCode;

namespace JalneTro.QRCodeGenerator.Tests
{
    public class QRCodeTests
    {
        private static readonly XNamespace Ns = JalneTroDocumentPart.Namespace;

        private static JalneTroDocumentPart Part() => new JalneTroDocumentPart
        {
            Content = new XElement(Ns + "DataModel", new XElement(Ns + "Parameter",
                new XElement(Ns + "Text", new XAttribute("id", "Customer"), "Muster AG"),
                new XElement(Ns + "Text", new XAttribute("id", "Choice"), new XAttribute("selectedValue", "B"), " "),
                new XElement(Ns + "Text", new XAttribute("id", "4711"), "Akte 4711")))
        };

        private static string Decode(ImageNode node)
        {
            using (var bitmap = new Bitmap(new MemoryStream(Convert.FromBase64String(node.ImageBase64))))
                return new ZXing.BarcodeReader { Options = { PureBarcode = true } }.Decode(bitmap)?.Text;
        }

        /// <summary>Runs the module as the client does: its IFunctionModule export, one document-function step over a .docx.</summary>
        private static (ExecutionResult Result, List<ImageNode> Images) Run(string configuration)
        {
            byte[] docx;
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph()));
                docx = stream.ToArray();
            }

            var container = new WordProcessingDocContainer(docx);
            container.UpdateOrCreateCustomXmlPart(Part());

            var module = (IDocumentFunction)new CompositionContainer(new AssemblyCatalog(typeof(QRCodeModule).Assembly)).GetExportedValues<IFunctionModule>().Single();
            var chain = new CreationChain(PipelineVersion.V2) { SourceTemplate = new TemplateData(null, null, "root", new ContentContainer(container.ToArray(), "Word Template")) };
            chain.Steps.Add(new DocumentFunctionStep(module, configuration));
            var context = new CreationContext(chain.SourceTemplate, chain.Version);
            context.AddService<IDocumentFunctionArgs>(new DocumentFunctionArgs { Commands = new[] { "InitialData" } });
            context = chain.Execute(context);

            var part = new ContentContainer(context.ResultData.Data.GetCurrentTemplateData<byte[]>(), "Word Template")
                .GetCurrentTemplateData<ICustomXmlStore>().GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return (context.Result, part.Sections.SingleOrDefault(s => s.Name == QRCodeModule.ModuleName)?.GetNodes().OfType<ImageNode>().ToList());
        }

        [Fact]
        public void InitialDataAddsASectionOfCodesFromTextDataAndPlaceholders()
        {
            var (result, images) = Run(
                "<QRCodes><Code id='Plain' type='Text'>Hello</Code><Code id='FromData' type='data'>Customer</Code>" +
                "<Code id='Mixed' type='Dynamic' height='150'>Name: {Customer}\\n\tEnd</Code><Code id='Bar' type='Text' format='code_128'>12345</Code></QRCodes>");

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(true));
            Assert.Equal(new[] { "Plain", "FromData", "Mixed", "Bar" }, images.Select(i => i.Id));
            Assert.Equal(new[] { "Hello", "Muster AG", "Name: Muster AG" + Environment.NewLine + "End", "12345" }, images.Select(Decode));
        }

        [Fact]
        public void InvalidAndDuplicateEntriesAreSkippedAndAMissingAttributeEndsTheList()
        {
            var codes = new CustomSectionGenerator("QR").ConfigToQRCodes(XDocument.Parse(
                "<QRCodes><Code id='A' type='Text'>1</Code><Code id='A' type='Text'>dup</Code><Code id='B' type='Unknown'>x</Code>" +
                "<Code id='C' type='Text' height='abc' format='NOPE'>3</Code><Code type='Text'>no id</Code><Code id='D' type='Text'>4</Code></QRCodes>"));

            Assert.Equal(new[] { "A", "C" }, codes.Select(c => c.Id));
            Assert.Equal("1", codes[0].Value);
            Assert.Equal(100, codes[1].Height);
            Assert.Equal(ZXing.BarcodeFormat.QR_CODE, codes[1].Format);
        }

        [Theory]
        [InlineData("{Customer}", "Muster AG", 0)]
        [InlineData("//*[@id='Choice']", "B", 0)]
        [InlineData("4711", "Akte 4711", 0)]    // a numeric id is no node-set XPath
        [InlineData("Nobody", "", 1)]
        [InlineData("{[}", "", 1)]
        public void DataIsFoundByXPathOrIdAndMissingDataIsWarnedAbout(string select, string expected, int warnings)
        {
            var result = new CustomSectionGenerator("QR").GetJalneTroData(select, Part());

            Assert.Equal(expected, result.Value);
            Assert.Equal(warnings, result.GetMessages(LogMessageType.Warning).Count());
        }

        [Fact]
        public void UnencodableValuesGetThePlaceholderImageAndBlankValuesNoNode()
        {
            var result = new CustomSectionGenerator("QR").QrCodesToCustomSection(
                new List<QRCode> { new QRCode("Ean", QRCodeType.Text, "abc", format: ZXing.BarcodeFormat.EAN_13), new QRCode("Gone", QRCodeType.Data, "Nobody") }, Part());

            var image = (ImageNode)result.Value.GetNodes().Single();
            Assert.Equal("Ean", image.Id);
            Assert.Equal(ImageNode.EmptyImageBase64, image.ImageBase64.Replace("\r\n", ""));
            Assert.Equal(2, result.GetMessages(LogMessageType.Warning).Count());
            Assert.Equal("QR", result.Value.Name);
        }
    }
}
