using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Ionic.Zip;
using JalneTro.DocumentEngine.Documents.Excel;
using JalneTro.DocumentEngine.Documents.Outlook;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.Shared.Document;
using JalneTro.Shared.NetStandard.Infrastructure;
using Xunit;
using X = DocumentFormat.OpenXml.Spreadsheet;

namespace JalneTro.DocumentEngine.Tests
{
    public class HelperTests
    {
        public HelperTests() => Docs.InstallFeatures();

        private static byte[] WithDocumentPart(byte[] docx, JalneTroDocumentPart part)
        {
            var content = new ContentContainer(docx, "Word Template");
            content.UpdateOrCreateCustomXmlPart(part);
            return content.GetCurrentTemplateData<byte[]>();
        }

        private static byte[] Zip(params (string name, string content)[] entries)
        {
            using (var zip = new ZipFile())
            using (var ms = new MemoryStream())
            {
                foreach (var (name, content) in entries)
                    zip.AddEntry(name, Encoding.UTF8.GetBytes(content));
                zip.Save(ms);
                return ms.ToArray();
            }
        }

        private static string Entry(byte[] package, string name)
        {
            using (var zip = ZipFile.Read(new MemoryStream(package)))
            using (var ms = new MemoryStream())
            {
                zip[name].Extract(ms);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        [Fact]
        public void ConvertsHtmlToWordMarkup()
        {
            var body = new HtmlToWordprocessingOpenXmlConverter().ToOpenXml("<p>Hello <b>World</b></p><p>Second</p>").Body;

            var paragraphs = body.Elements<Paragraph>().ToList();
            Assert.Equal(new[] { "Hello World", "Second" }, paragraphs.Select(p => p.InnerText));
            var bold = paragraphs[0].Elements<Run>().Single(r => r.InnerText == "World");
            Assert.NotNull(bold.RunProperties.Bold);
        }

        [Fact]
        public void KeepsTheTextOfElementsWithoutFormattingOfTheirOwn()
        {
            var body = new HtmlToWordprocessingOpenXmlConverter().ToOpenXml("<ul><li><div>Item</div></li></ul><p>Fine <small>print</small></p>").Body;

            Assert.Equal(new[] { "Item", "Fine print" }, body.Elements<Paragraph>().Select(p => p.InnerText));
        }

        [Fact]
        public void ConvertsAnEmptyDateFieldToADateControlWithoutDate()
        {
            var body = new HtmlToWordprocessingOpenXmlConverter().ToOpenXml("<p>Due <input type=\"datetime\"/></p>").Body;

            Assert.Null(body.Descendants<SdtContentDate>().Single().FullDate);
        }

        [Fact]
        public void BindsEachRtfPlaceholderUpToItsOwnClosingBrace()
        {
            var nodes = new List<TextNode> { new TextNode { Id = "Name", Text = "Anna" }, new TextNode { Id = "City", Text = "Bern" } };

            var rtf = new OutlookSignatureBinder().BindRtfText(@"{\rtf1 \{Name}{\b\} from \{City}{\b\}\par}", nodes);

            Assert.Equal(@"{\rtf1 Anna from Bern\par}", rtf);
        }

        [Fact]
        public void MergedSignatureKeepsThePrimaryImageLinks()
        {
            var primary = Zip(("Sig.htm", "<div><img src=\"Sig_files/image001.png\"></div>"), ("Sig_files/image001.png", "1"));
            var attaching = Zip(("Other.htm", "<div><img src=\"Sig_files/image002.png\"></div>"), ("Sig_files/image002.png", "2"));

            var html = Entry(OutlookSignatureUtility.Merge(primary, attaching, "_MailAutoDisc"), "Sig.htm");

            Assert.Contains("src=\"Sig_files/image001.png\"", html);
            Assert.Contains("src=\"Sig_files/Sig_files/image002.png\"", html);
        }

        [Fact]
        public void IdentifiesTheTemplateOfADocument()
        {
            var templateId = Guid.NewGuid();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
            File.WriteAllBytes(path, WithDocumentPart(Docs.Word("x"), new JalneTroDocumentPart { TemplateId = templateId, MetaTemplateId = WordTemplate.ID }));
            try
            {
                var result = new DocumentParser().Parse(path);

                Assert.Equal(templateId, result.TemplateId);
                Assert.Equal(WordTemplate.ID, result.MetaTemplateId);
                Assert.Equal(SenderType.Word, result.SenderType);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ParsingAMissingDocumentThrows()
        {
            Assert.Throws<FileNotFoundException>(() => new DocumentParser().Parse(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx")));
        }

        [Fact]
        public void BindsCustomXmlIntoContentControls()
        {
            var control = new SdtRun(
                new SdtProperties(new DataBinding { XPath = "/Person/Name" }),
                new SdtContentRun(new Run(new Text("placeholder"))));
            var part = new JalneTroDocumentPart { Content = XElement.Parse("<Content><Person><Name>Anna</Name></Person></Content>") };
            var docx = WithDocumentPart(Docs.Word(false, new Paragraph(control)), part);

            var result = new WordBinder().BindToBindingMarkup(docx);

            Assert.Equal(ExecutionResultType.OK, result.GetResultType(false));
            Assert.Equal("Anna", Docs.Text(result.Value));
        }

        private static string BindIntoFormulaCell(X.Cell cell, string customXml)
        {
            byte[] xlsx;
            using (var ms = new MemoryStream())
            {
                using (var doc = SpreadsheetDocument.Create(ms, SpreadsheetDocumentType.Workbook))
                {
                    var workbook = doc.AddWorkbookPart();
                    var sheet = workbook.AddNewPart<WorksheetPart>();
                    sheet.Worksheet = new X.Worksheet(new X.SheetData(new X.Row(cell) { RowIndex = 1 }));
                    workbook.Workbook = new X.Workbook(new X.Sheets(new X.Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "S" }));
                    using (var data = new MemoryStream(Encoding.UTF8.GetBytes(customXml)))
                        workbook.AddCustomXmlPart(CustomXmlPartType.CustomXml).FeedData(data);
                }

                xlsx = ms.ToArray();
            }

            var result = new ExcelBinder().BindToBindingMarkup(xlsx);

            using (var doc = SpreadsheetDocument.Open(new MemoryStream(result.Value), false))
                return doc.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<X.CellFormula>().Single().Text;
        }

        [Fact]
        public void BindsAValueWithQuotesIntoACellFormulaAsOneStringLiteral()
        {
            var formula = BindIntoFormulaCell(
                new X.Cell(new X.CellFormula("JalneTroData(\"Name\")"), new X.CellValue("")) { CellReference = "A1" },
                "<Content><Text id=\"Name\">Say \"hi\"</Text></Content>");

            Assert.Equal("\"Say \"\"hi\"\"\"", formula);
        }

        [Fact]
        public void BindsAFormulaCellThatHasNoCachedValue()
        {
            var formula = BindIntoFormulaCell(
                new X.Cell(new X.CellFormula("JalneTroData(\"Name\")")) { CellReference = "A1" },
                "<Content><Text id=\"Name\">Anna</Text></Content>");

            Assert.Equal("\"Anna\"", formula);
        }

        [Fact]
        public void BindsTheDisplayTextOfAComboBoxValueWithAnApostrophe()
        {
            var formula = BindIntoFormulaCell(
                new X.Cell(new X.CellFormula("JalneTroData(\"Choice\")"), new X.CellValue("")) { CellReference = "A1" },
                "<Content><ComboBox id=\"Choice\" selectedValue=\"O'Brien\"><listItem displayText=\"Mr O'Brien\" value=\"O'Brien\" /></ComboBox></Content>");

            Assert.Equal("\"Mr O'Brien\"", formula);
        }

        [Fact]
        public void TestsOneFunctionInIsolation()
        {
            var content = DocumentFunctionTestHelper.Create("InitialData", Docs.Word("Start"), "Word Template")
                .WithConfiguration("<Text>Tested</Text>")
                .Test(new AppendText(), ExecutionResult.OK());

            Assert.Equal("Start|Tested", Docs.Text(content.GetCurrentTemplateData<byte[]>()));
        }

        [Fact]
        public void IsolatedTestThrowsWhenTheResultTypeDiffers()
        {
            var helper = DocumentFunctionTestHelper.Create("InitialData", Docs.Word("Start"), "Word Template").WithConfiguration("<Text>x</Text>");

            Assert.Throws<Exception>(() => helper.Test(new AppendText(), ExecutionResult.Error("expected", "expected")));
        }
    }
}
