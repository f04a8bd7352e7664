using System;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Input;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.Core.Extensions;
using JalneTro.Core.Helper;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository.ServiceAdapter.WebApi;
using JalneTro.Core.Utilities;
using JalneTro.DocumentEngine.Helpers;
using JalneTro.Shared.Helper;
using JalneTro.Shared.WebApi.v1;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class HelperAndExtensionTests
    {
        [Theory]
        [InlineData(1031, ModifierKeys.Control | ModifierKeys.Shift, Key.T)]
        [InlineData(1036, ModifierKeys.Control | ModifierKeys.Alt, Key.F3)]
        public void SnippetHotKeyIsTakenForTheLanguageElseFromTheEntryForAll(int lcid, ModifierKeys modifiers, Key key)
        {
            var hotKey = "1031 = ctrl+Shift+t; Control+Alt+F3".TryGetSelectedHotKey(lcid);

            Assert.Equal((modifiers, key), hotKey);
            Assert.Equal(hotKey, HotkeyStringParser.GetHotKeyText(modifiers, key).TryGetSelectedHotKey(lcid));
        }

        [Theory]
        [InlineData("1031=Ctrl+T")]
        [InlineData("Hyper+T")]
        [InlineData("Ctrl+7")]
        [InlineData(null)]
        public void NoSnippetHotKeyWithoutEntryForTheLanguageOrWithAnUnknownName(string config)
        {
            Assert.Null(config.TryGetSelectedHotKey(1033));
        }

        [Fact]
        public void OfficeVersionFromTheApplicationsVersionString()
        {
            Assert.Equal(16, OfficeVersionHelper.Version("16.0.4266.1001"));
            Assert.True("14.0".IsOffice2010OrHigher());
            Assert.False("12.0".IsOffice2010OrHigher());
        }

        [Fact]
        public void SnippetDataKeepsBlobAndPreviewApartInTheWebApiStream()
        {
            var data = new SnippetData { Id = Guid.NewGuid(), SnippetId = Guid.NewGuid(), LCID = 1031, Type = "Text" };
            data.Blob = new BlobReference { Content = new byte[] { 1, 2, 3 } };
            data.PreviewBlob = new BlobReference { Content = new byte[] { 4, 5 } };

            using (var stream = new MultipleEntityStream<SnippetData>(new[] { data }, EntityReaderExtractorMethods.SnippetDataContentExtractor, EntityReaderExtractorMethods.SnippetDataHeaderExtractor))
            using (var reader = new MultipleEntityStreamReader<SnippetData>(stream, EntityReaderExtractorMethods.SnippetDataReader))
            {
                var read = reader.ReadNextEntity();
                Assert.Equal(new byte[] { 1, 2, 3 }, read.Blob.Content);
                Assert.Equal(new byte[] { 4, 5 }, read.PreviewBlob.Content);
            }
        }

        [Fact]
        public void WordDocumentAsDocxPackage()
        {
            string flatOpc;
            using (var docx = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(docx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
                }

                using (var package = Package.Open(docx, FileMode.Open, FileAccess.Read))
                {
                    flatOpc = package.OpcToFlatOpc().ToString();
                }
            }
            var word = new NetOffice.WordApi.Document(new NetOffice.WordApi.Application()) { WordOpenXML = flatOpc };

            using (var result = WordprocessingDocument.Open(new MemoryStream(word.WordOpenXMLAsByteArray()), false))
            {
                Assert.Equal("Hello", result.MainDocumentPart.Document.Body.InnerText);
            }
        }
    }
}
