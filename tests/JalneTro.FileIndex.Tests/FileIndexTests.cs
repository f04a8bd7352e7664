using JalneTro.DocumentEngine.Documents;
using System.IO;
using System.Linq;
using System.Reflection;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using JalneTro.FileIndex.Configuration;
using JalneTro.FileIndex.Data;
using JalneTro.FileIndex.ViewModel;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using Xunit;

namespace JalneTro.FileIndex.Tests
{
    public class FileIndexTests
    {
        private static CustomContentSection Section(ICustomXmlStore store)
        {
            var part = store.GetCustomXmlPart<JalneTroDocumentPart>();
            part.CreateSections();
            return part.Sections.Single(s => s.Name == "FileIndexData");
        }

        /// <summary>
        /// The module's Execute opens the WPF dialog, which Mono cannot load, so the section writer beneath it
        /// ("DesignData" and every confirmed dialog end there) runs directly on a .docx, with the sample index.
        /// </summary>
        [Fact]
        public void WritingTheIndexGivesOneGroupPerUsedFolderAndTheHiddenIndex()
        {
            var container = new WordProcessingDocContainer(Docx());
            typeof(FileIndexModule).GetMethod("GenerateCXMLDataSectionFromViewModel", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(new FileIndexModule(), new object[] { container, new FileIndexDialogViewModel() });

            var section = Section(new WordProcessingDocContainer(container.ToArray()));
            Assert.Equal(new[] { "FileIndex.Properties", "FileIndex.Folder0", "FileIndex.Folder1", "FileIndex.Folder2", "FileIndex.Folder3" }, section.DataNodeGroups.Select(g => g.Id));
            Assert.Equal("Wert 1", ((TextNode)section.DataNodeGroups[0].DataNodes[0]).Text);
            // "Mappe weiss" holds every third file: Akte 3, 6, ... 24.
            var white = section.DataNodeGroups[1].DataNodes.OfType<TextNode>().ToList();
            Assert.Equal(new[] { "Mappe weiss", "Beilagen zum Antrag an den Regierungsrat", "Akte 3", "Akte 24" }, new[] { white[0].Text, white[1].Text, white[2].Text, white.Last().Text });
            Assert.Equal(2 + 8, white.Count);
            var index = section.DataNodes.Single(n => n.Id == "FileIndex");
            Assert.False(index.Visible);
        }

        private static FileIndexConfiguration Config() => XmlHelper.DeserializeNotStrict<FileIndexConfiguration>(
            "<FileIndex xmlns='http://schema.jalnetro.com/JalneTroFileIndexConfiguration/1'><Folders><Folder DisplayName='A' IsDefault='true' /><Folder DisplayName='B' /></Folders>" +
            "<DefaultFileNames><FileName DisplayText='Antrag' /></DefaultFileNames><FolderProperties><Property DisplayName='Nr' /></FolderProperties></FileIndex>");

        [Fact]
        public void ANamedFileBecomesAnEntryAndTheStoredIndexReopensUnchanged()
        {
            var viewModel = new FileIndexDialogViewModel(Config());
            Assert.False(viewModel.Changed);

            // Naming the placeholder row adds a new placeholder and marks the index changed.
            viewModel.Files.Last().Name = "Brief";
            viewModel.Files.First().SelectedFolders[1].Value = true;
            Assert.True(viewModel.Changed);
            Assert.Equal(2, viewModel.Files.Count);

            var stored = XmlHelper.DeserializeNotStrict<FileIndexCxmlPart>(XmlHelper.Serialize(viewModel.AsCxmlPart()));
            var file = Assert.Single(stored.FileData);
            Assert.Equal(new[] { true, true }, file.SelectedFolders);

            var reopened = new FileIndexDialogViewModel(stored);
            Assert.False(reopened.Changed);
            Assert.Equal(new[] { "Brief", null }, reopened.Files.Select(f => f.Name));
            Assert.Equal(new[] { true, true }, reopened.Files[0].SelectedFolders.Select(v => v.Value));
            Assert.Equal(new[] { true, false }, reopened.Files[1].SelectedFolders.Select(v => v.Value));
            Assert.Equal("Antrag", Assert.Single(reopened.DefaultFileNames));
        }

        private static byte[] Docx()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    document.AddMainDocumentPart().Document = new Document(new Body(new Paragraph(new Run(new Text("Hello")))));
                return stream.ToArray();
            }
        }
    }
}
