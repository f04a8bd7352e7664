using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using DocumentFormat.OpenXml.Packaging;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;
using JalneTro.AddIn.Word.OfferOfEvidence.Data.Migration;
using JalneTro.AddIn.Word.OfferOfEvidence.FileSources.FileSystem;
using JalneTro.AddIn.Word.OfferOfEvidence.ViewModel;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Snippets.Font;
using Xunit;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Tests
{
    /// <summary>
    /// The evidence list beneath the pane: its data part, migration, numbering, import and export,
    /// stamping and the file system source. Views and Word's text engine are not reached.
    /// </summary>
    public class EvidenceDataTests
    {
        private static readonly CultureInfo German = new CultureInfo("de-CH");

        static EvidenceDataTests()
        {
            WpfPlaceholders.Register();
            // Linux has no Windows fonts for PDFsharp: the package's own fonts stand in.
            GlobalFontSettings.FontResolver = new FailsafeFontResolver();
        }

        private static string TempFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "OfferOfEvidenceTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static Evidence NewEvidence(string type, int number, string text, string category = "Beweisofferte")
        {
            return new Evidence
            {
                ID = Guid.NewGuid(),
                Category = category,
                Type = type,
                Number = number,
                Text = new EvidenceText { Language = German, Text = text }
            };
        }

        private static OfferOfEvidenceDataRoot NewData()
        {
            var data = new OfferOfEvidenceDataRoot
            {
                DefaultLanguage = German,
                UILanguage = CultureInfo.CurrentUICulture,
                Categories = { "Beweisofferte", "Dritte" },
                Languages = { German },
                Types = { new EvidenceType("Urkunde"), new EvidenceType("Zeuge") },
                DateFormat = "dd.MM.yyyy"
            };
            foreach (var evidence in new[] { NewEvidence("Urkunde", 1, "Kaufvertrag"), NewEvidence("Urkunde", 2, "Quittung"), NewEvidence("Urkunde", 4, "Brief"), NewEvidence("Zeuge", 1, "Hans Muster") })
            {
                data.AllEvidence.Add(evidence);
            }
            return data;
        }

        [Fact]
        public void AnOldDataPartIsMigratedThroughAllStepsAndLoaded()
        {
            var id = Guid.NewGuid();
            var oldXml = "<OfferOfEvidenceDataRoot><AllEvidence><Evidence><ID>" + id + "</ID><Text><LCID>2055</LCID><Text>Kaufvertrag</Text></Text>" +
                "<Category>Beweisofferte</Category><Type>Urkunde</Type><Number>2</Number></Evidence></AllEvidence>" +
                "<Categories><string>Beweisofferte</string></Categories><LanguageIDs><int>2055</int></LanguageIDs>" +
                "<Types><EvidenceType><Name>Urkunde</Name></EvidenceType></Types><DefaultLanguageID>2055</DefaultLanguageID>" +
                "<EvidenceBaseStyle>JalneTroLAW.EvidenceBaseStyle</EvidenceBaseStyle><EvidenceIntroStyle>JalneTroLAW.EvidencePrefixStyle</EvidenceIntroStyle>" +
                "<EvidenceNumberStyle>JalneTroLAW.EvidenceSuffixStyle</EvidenceNumberStyle><EvidenceTextStyle>JalneTroLAW.EvidenceTextStyle</EvidenceTextStyle>" +
                "<Tables><Table><ID>" + Guid.NewGuid() + "</ID><Title>Beilagen</Title><TitleStyle>Heading 1</TitleStyle><PreTableTextStyle>Normal</PreTableTextStyle>" +
                "<PostTableTextStyle>Normal</PostTableTextStyle><TableStyle>JalneTroLAW.TableStyle</TableStyle></Table></Tables></OfferOfEvidenceDataRoot>";
            // Before 1.1.0.0 the part held the XML as base64.
            var container = new DataContainer { DataVersion = new Version(1, 0, 0, 0), BinaryData = Encoding.UTF8.GetBytes(oldXml) };

            var data = Utilities.LoadFromDataContainer(container, null, IntPtr.Zero);

            Assert.Equal(DataContainer.CurrentDataVersion, container.DataVersion);
            Assert.Contains("<InsertionBehaviour>InsertOneCompletlyThenCREF</InsertionBehaviour>", container.Data);
            Assert.Contains("<StartNumber>1</StartNumber>", container.Data);
            var evidence = Assert.Single(data.AllEvidence);
            Assert.Equal((id, "Kaufvertrag", 2, 2055), (evidence.ID, evidence.Text.Text, evidence.Number, evidence.Text.LCID));
            Assert.Equal("Beilagen", Assert.Single(data.Tables).Title);

            var newer = new DataContainer { DataVersion = new Version(9, 0, 0, 0), Data = oldXml };
            var exception = Assert.Throws<MigrationException>(() => Utilities.LoadFromDataContainer(newer, null, IntPtr.Zero));
            Assert.Equal(MigrationExcetptionDetail.VersionToNew, exception.Detail);
        }

        [Theory]
        [InlineData(1, NumberingType.Alpha, "A")]
        [InlineData(26, NumberingType.Alpha, "Z")]
        [InlineData(27, NumberingType.Alpha, "AA")]
        [InlineData(28, NumberingType.AlphaLower, "ab")]
        [InlineData(12, NumberingType.Numeric, "12")]
        public void EvidenceNumbersAreFormattedByTheirNumberingAndReadBack(int number, NumberingType numbering, string formatted)
        {
            Assert.Equal(formatted, EvidenceNumberingFormatter.Format(number, numbering));
            Assert.Equal(number, EvidenceNumberingFormatter.Unformat(formatted, numbering));
        }

        [Fact]
        public void PatternsAreFilledWithTheNumberingOfTheEvidencesType()
        {
            var data = NewData();
            data.Types[0].HasOwnSettings = true;
            data.Types[0].Style.Numbering = NumberingType.Alpha;
            var evidence = data.AllEvidence[1];
            evidence.Prefix = "B";
            evidence.File.DisplayName = "quittung.pdf";
            evidence.Date = new DateTime(2020, 3, 1);
            evidence.DatePrefix = "vom";

            Assert.Equal("BB-Urkunde_quittung.pdf", Utilities.GetString(evidence, data.OutputNaming, data));
            Assert.Equal("Quittung vom 01.03.2020", Utilities.GetString(evidence, " {7} {5} {4} ", data, true));
            Assert.Equal("1 Hans Muster", Utilities.GetString(data.AllEvidence[3], "{6} {7}", data));
        }

        [Theory]
        [InlineData(PositionOrigin.TopLeft, 72, 72)]
        [InlineData(PositionOrigin.TopRight, 451, 72)]
        [InlineData(PositionOrigin.BottomLeft, 72, 698)]
        [InlineData(PositionOrigin.BottomRight, 451, 698)]
        public void StampRectanglesArePlacedFromTheirCornerInPoints(PositionOrigin origin, double x, double y)
        {
            // 96 WPF units are an inch, 72 points; the page is A4 in points.
            var rect = StampingUtilities.GetRect(origin, new Rect(96, 96, 96, 96), new Rect(0, 0, 595, 842));

            Assert.Equal(new Rect(x, y, 72, 72), rect);
        }

        [Fact]
        public void AStampedPdfKeepsItsPagesAndShowsTheStampOnTheFirstPageOnly()
        {
            var file = Path.Combine(TempFolder(), "Kaufvertrag.pdf");
            using (var pdf = new PdfDocument())
            {
                for (int i = 0; i < 2; i++)
                {
                    using (var graphics = XGraphics.FromPdfPage(pdf.AddPage()))
                        graphics.DrawRectangle(XPens.Black, 100, 100, 200, 100);
                }
                pdf.Save(file);
            }
            var data = NewData();
            data.StampInfo = new StampInfo { TextPattern = "Beilage {6}", FontFamily = "Arial", FontSize = 12, StampFirstPageOnly = true };
            var evidence = data.AllEvidence[2];
            var files = new Dictionary<Evidence, string> { [evidence] = file };
            var failed = new List<Evidence>();

            Stamper.StampAllAttachements(data, files, failed);

            Assert.Empty(failed);
            Assert.Equal(file, files[evidence]);
            using (var stamped = PdfReader.Open(file, PdfDocumentOpenMode.ReadOnly))
            {
                Assert.Equal(2, stamped.PageCount);
                Assert.Equal(595, stamped.Pages[0].Width.Point, 0);
                Assert.True(stamped.Pages[0].Resources.Elements.ContainsKey("/Font"));
                Assert.False(stamped.Pages[1].Resources.Elements.ContainsKey("/Font"));
            }
        }

        [Fact]
        public void EvidenceIsImportedFromAnExportedListAndFromAnotherDocument()
        {
            var folder = TempFolder();
            var data = NewData();
            data.AllEvidence[0].Text.Text = "Vertrag \"A\"; Seite 1";
            data.AllEvidence[0].Notes = "erste Zeile\nzweite Zeile";
            data.AllEvidence[0].IsFixed = true;
            data.AllEvidence[1].Date = new DateTime(2020, 3, 1);
            var csv = Path.Combine(folder, "list.csv");
            using (var stream = File.Create(csv))
                Exporter.ExportCSV(data, stream);

            var imported = Importer.ImportCSV(csv).ToList();

            Func<Evidence, object> fields = e => (e.ID, e.Text.Text, e.Text.LCID, e.Number, e.IsFixed, e.Date, e.Notes, e.Category, e.Type);
            Assert.Equal(data.AllEvidence.Select(fields), imported.Select(fields));

            var docx = Path.Combine(folder, "other.docx");
            using (var document = WordprocessingDocument.Create(docx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new DocumentFormat.OpenXml.Wordprocessing.Body());
                using (var stream = document.MainDocumentPart.AddCustomXmlPart(CustomXmlPartType.CustomXml).GetStream())
                    XmlHelper.Serialize(stream, Utilities.WrapIntoDataContainer(data));
            }

            Assert.True(Importer.LoadCustomXMLPartFromDOCX(docx, IntPtr.Zero, out var fromDocument, out var exception), exception?.ToString());
            Assert.Equal(data.AllEvidence.Select(fields), fromDocument.AllEvidence.Select(fields));
        }

        [Fact]
        public void TheFileSystemSourceTurnsTheFilesOfAFolderIntoEvidence()
        {
            var folder = TempFolder();
            foreach (var name in new[] { "a.pdf", "b.png", "c.txt" })
                File.WriteAllText(Path.Combine(folder, name), name);
            var source = new FileSystemSource();

            var evidence = source.CrawlDirectory(folder, SearchOption.TopDirectoryOnly, "*.pdf", "*.png").OrderBy(e => e.Text.Text).ToList();

            Assert.Equal(new[] { "a", "b" }, evidence.Select(e => e.Text.Text));
            Assert.All(evidence, e => Assert.Equal((-1, Environment.UserName, false), (e.Number, e.Creator, e.UseDate)));
            var pdf = evidence[0];
            Assert.Equal("a.pdf", pdf.File.DisplayName);
            Assert.Equal(Path.Combine(folder, "a.pdf"), source.GetFilePath(pdf.File.Source, null));
            Assert.True(source.ImportIntoRepository(pdf.File.Source));
            Assert.False(source.ImportIntoRepository(new Uri(pdf.File.Source + "?IsExternal=true")));
            Assert.Throws<NotSupportedException>(() => source.GetFilePath(new Uri("rep://" + Guid.NewGuid()), null));
        }

        [Fact]
        public void AFileWhosePathHoldsAHashOrPercentIsFoundAgainAfterTheDocumentIsSaved()
        {
            var folder = Path.Combine(TempFolder(), "Akten 50%");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "Beilage #1.pdf");
            File.WriteAllText(file, "x");
            var source = new FileSystemSource();

            var stored = new EvidenceFile { SerializableSource = source.CreateEvidenceFromFile(file).File.SerializableSource };

            Assert.Equal(file, source.GetFilePath(stored.Source, null));
        }

        [Fact]
        public void AnEmptyRepositoryCanBeMovedToItsOwnFolderAgain()
        {
            var documentFolder = TempFolder();
            var folder = Path.Combine(documentFolder, "Beilagen");
            var repository = new FileRepository.FileRepository();

            repository.MoveTo(folder, documentFolder);
            repository.MoveTo(folder, documentFolder);

            Assert.True(repository.IsCreated);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void StagedSettingsListsUndoADeletionOnReaddAndDropARemovedReplacement()
        {
            var categories = new ObservableCollection<string> { "Beweisofferte", "Dritte" };
            var list = new SettingsWindowViewModel.ListViewModel<string>(categories, new List<bool> { false, false }, null);

            list.RemoveItem("Dritte");
            list.AddItem("Dritte");
            list.ReplaceItem("Beweisofferte", "Beilagen");
            list.RemoveItem("Beilagen");

            Assert.Equal(new[] { "Beweisofferte", "Dritte" }, list.ActualList);
            Assert.Empty(list.DeletedItems);
            list.Perform();
            Assert.Equal(new[] { "Beweisofferte", "Dritte" }, categories);
        }
    }
}
