using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using Ionic.Zip;
using JalneTro.Core.Classes;
using Xunit;

namespace JalneTro.Core.Tests
{
    public class ThemeHandlerTests
    {
        private const string ThemeXml = "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Office\"><a:themeElements>"
            + "<a:clrScheme name=\"Office\"><a:dk1><a:srgbClr val=\"102030\"/></a:dk1></a:clrScheme>"
            + "<a:fontScheme name=\"Office\"><a:majorFont><a:latin typeface=\"Corbel\"/></a:majorFont></a:fontScheme>"
            + "</a:themeElements></a:theme>";

        [Fact]
        public void TakesTheThemeOfADocxAndRemovesItAgain()
        {
            var appData = TestEnvironment.Init();
            var templateId = Guid.NewGuid();

            using (var zip = ZipFile.Read(new MemoryStream(CreateDocxWithTheme())))
            {
                new ThemeHandler(templateId, "Sales/Blue", zip).ExtractJalneTroThemes();
            }

            // the theme folders are named with Windows separators, so they are searched by file name
            var colors = FindFile(appData, "Sales-Blue.xml", "Theme Colors");
            var fonts = FindFile(appData, "Sales-Blue.xml", "Theme Fonts");
            Assert.Equal("Sales-Blue", (string)XElement.Parse(File.ReadAllText(colors)).Attribute("name"));
            Assert.Equal("Corbel", XElement.Parse(File.ReadAllText(fonts)).Descendants().Single(e => e.Name.LocalName == "latin").Attribute("typeface").Value);
            var register = XDocument.Parse(File.ReadAllText(FindFile(appData, "ThemesRegister.xml", "Document Themes")));
            Assert.Contains(register.Root.Elements("Theme"), e => (string)e.Attribute("id") == templateId.ToString() && (string)e.Attribute("name") == "Sales-Blue");
            // the theme file is the shipped Office theme carrying the template's theme, renamed
            var theme = FindFile(appData, "Sales-Blue.thmx", "Document Themes");
            var themeXml = XDocument.Parse(new ThemeHandler().GetTheme(templateId)).Root;
            Assert.Equal("Sales-Blue", (string)themeXml.Attribute("name"));
            Assert.Equal("Corbel", themeXml.Descendants().Single(e => e.Name.LocalName == "latin").Attribute("typeface").Value);

            ThemeHandler.RemoveJalneTroThemes();

            Assert.False(File.Exists(colors) || File.Exists(fonts) || File.Exists(theme));
            Assert.Empty(XDocument.Parse(File.ReadAllText(FindFile(appData, "ThemesRegister.xml", "Document Themes"))).Root.Elements());
        }

        private static string FindFile(string root, string fileName, string pathPart)
        {
            return Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
                .Single(f => f.EndsWith(fileName) && f.Replace('\\', '/').Contains(pathPart));
        }

        private static byte[] CreateDocxWithTheme()
        {
            using (var stream = new MemoryStream())
            {
                using (var document = WordprocessingDocument.Create(stream, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                {
                    var main = document.AddMainDocumentPart();
                    main.Document = new DocumentFormat.OpenXml.Wordprocessing.Document(new DocumentFormat.OpenXml.Wordprocessing.Body());
                    var theme = main.AddNewPart<ThemePart>();
                    using (var writer = new StreamWriter(theme.GetStream(FileMode.Create)))
                        writer.Write(ThemeXml);
                }
                return stream.ToArray();
            }
        }
    }
}
