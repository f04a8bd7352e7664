using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using JalneTro.Core.Helper;
using JalneTro.Shared.Document;
using NetOffice.OfficeApi.Enums;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class DocumentHelperTests
    {
        [Fact]
        public void ToolboxShapesAreSwitchedByTypeInBodyAndHeaders()
        {
            var document = new Document(new Application());
            var logo = AddShape(document.Shapes, "###Logo###1");
            var draft = AddShape(document.Sections.First.Headers[WdHeaderFooterIndex.wdHeaderFooterPrimary].Shapes, "###DraftMode###2");
            var draftInBody = AddShape(document.Shapes, "###DraftMode###3");
            draft.Visible = draftInBody.Visible = MsoTriState.msoFalse;
            AddShape(document.Shapes, "Picture 4");

            var holder = new ShapeStateHolder(document, SenderType.Word, () => 1031);
            holder.Init();

            Assert.Equal(new Dictionary<string, bool> { { "###Logo###", true }, { "###DraftMode###", false } }, holder.ShapeStates);
            Assert.False(holder.IsShapeEnabled("###FaxStamper###"));

            holder.Toggle("###DraftMode###");
            Assert.True(holder.IsShapeVisible("###DraftMode###"));
            Assert.Equal(MsoTriState.msoTrue, draft.Visible);
            Assert.Equal(MsoTriState.msoTrue, draftInBody.Visible);

            // as for printing: set without reading first; types the document lacks stay out
            var printHolder = new ShapeStateHolder(document, SenderType.Word, () => 1031);
            printHolder.OverrideShapeState(new Dictionary<string, bool> { { "###Logo###", false }, { "###Campaign###", true } });
            Assert.Equal(MsoTriState.msoFalse, logo.Visible);
            Assert.Equal(new Dictionary<string, bool> { { "###Logo###", false } }, printHolder.ShapeStates);
        }

        [Theory]
        [InlineData(0, "Offer-Letter.pdf")]
        [InlineData(2, "Offer-Letter(2).pdf")]
        public void FileNameIsMadeValidAndCountedUpPastExistingFiles(int existing, string expected)
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var fileName = FileHelper.ReplaceInvalidFilenameChars("Offer/Letter.pdf");
                for (var i = 0; i < existing; i++)
                {
                    File.WriteAllText(Path.Combine(folder, i == 0 ? fileName : $"Offer-Letter({i}).pdf"), "");
                }

                Assert.Equal(Path.Combine(folder, expected), FileHelper.GetUniqueFileName(folder, fileName));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Theory]
        [InlineData("Überschrift 2", false, true)]
        [InlineData("Titre 2", false, true)]
        [InlineData("Überschrift 2", true, false)]
        [InlineData("Heading 2", true, true)]
        [InlineData("My heading", false, false)]
        public void BuiltInStylesAreFoundByTheirNamesInEachLanguage(string name, bool currentLanguageOnly, bool builtIn)
        {
            InUiCulture("en-US", () =>
            {
                Assert.Equal(builtIn, BuiltInStyleDictionary.IsBuiltInStyle(name, currentLanguageOnly));
                if (builtIn)
                {
                    Assert.Equal((int)WdBuiltinStyle.wdStyleHeading2, BuiltInStyleDictionary.GetWdBuiltinStyleByLocalname(name, currentLanguageOnly));
                }
            });
        }

        [Fact]
        public void BuiltInStyleNamesFollowTheUiAndTheDocumentLanguage()
        {
            InUiCulture("de-CH", () => Assert.Equal("Aufzählungszeichen 2", BuiltInStyleDictionary.GetDisplayName((int)WdBuiltinStyle.wdStyleListBullet2)));

            // the stand-in document names its built-in styles in English
            var document = new Document(new Application());
            Assert.Equal((int)WdBuiltinStyle.wdStyleListBullet3, BuiltInStyleDictionary.GetBuiltInStyleIndexDynamic("List Bullet 3", document));
            Assert.Throws<ArgumentException>(() => BuiltInStyleDictionary.GetBuiltInStyleIndexDynamic("Quote", document));
        }

        private static Shape AddShape(Shapes shapes, string name)
        {
            var shape = shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, 50, 50);
            shape.Name = name;
            return shape;
        }

        private static void InUiCulture(string culture, Action action)
        {
            var previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                action();
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }
    }
}
