/*
 * Deploys the theme carried in a downloaded template archive into the user's Office Document
 * Themes folders. It keeps a register XML that links each template id to the cleaned theme name it
 * wrote. ExtractJalneTroThemes gives the color scheme, font scheme and theme that name, writes the
 * colors and fonts as XML files, and stores the theme inside a .thmx archive built from
 * Resource.WordTheme. GetTheme and GetThemePath find those files again by id or by name, and
 * RemoveJalneTroThemes deletes every registered file and then empties the register. The register,
 * the three folders and the theme-name file names are the state these methods share.
 */
#region Usings

using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ionic.Zip;
using JalneTro.Shared.Helper;
using JalneTro.DocumentEngine;
using System.Diagnostics;
using System.Xml.XPath;

#endregion

namespace JalneTro.Core.Classes
{
    public class ThemeHandler
    {
        #region Constant definitions

        private const string ThemeExtension = ".thmx";
        private const string XmlExtension = ".xml";
        /// <summary>
        /// Matched with Contains, so any archive entry whose path includes this text counts, both
        /// in the template and in the .thmx.
        /// </summary>
        private const string ThemeInternalName = "theme/theme1.xml";

        #endregion

        #region Field definitions

        private readonly Guid _templateId;
        private readonly string _templateName;
        private readonly ZipFile _zip;

        #endregion

        #region Static variables

        /// <summary>
        /// This path ends with a separator, and the colors and fonts folders lie beneath it.
        /// </summary>
        private static readonly string s_themePath =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\Templates\Document Themes\";
        private static readonly string s_themeColorsPath =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
            @"\Microsoft\Templates\Document Themes\Theme Colors";
        private static readonly string s_themeFontsPath =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
            @"\Microsoft\Templates\Document Themes\Theme Fonts";
        /// <summary>
        /// The root element Themes holds one Theme element, with id and name attributes, for each
        /// deployment.
        /// </summary>
        private static readonly string s_themesRegister =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
            @"\Microsoft\Templates\Document Themes\ThemesRegister.xml";

        #endregion


        #region Construction

        /// <summary>
        /// Creating the two subfolders would also create s_themePath, since CreateDirectory builds
        /// missing parents.
        /// </summary>
        public ThemeHandler()
        {
            // Make Document Themes, Theme Fonts and Theme Colors folder if they don't exist
            string[] path = { s_themePath, s_themeColorsPath, s_themeFontsPath };

            foreach (string str in path)
            {
                if (!Directory.Exists(str))
                {
                    Directory.CreateDirectory(str);
                }
            }
        }

        /// <summary>
        /// A null zip, blank name or empty id makes ExtractJalneTroThemes do nothing.
        /// </summary>
        public ThemeHandler(Guid publishedTemplateId, string templateName, ZipFile zip)
            : this()
        {
            _templateId = publishedTemplateId;
            _templateName = templateName;
            _zip = zip;
        }

        #endregion

        #region Theme Deployment Methods

        public void ExtractJalneTroThemes()
        {
            try
            {
                // All three values are required. If any of them is missing, nothing is written and
                // nothing is traced.
                if (_zip != null && !string.IsNullOrWhiteSpace(_templateName) && _templateId != Guid.Empty)
                {
                    // Get theme from downloaded template
                    var zipEntry = _zip.Entries.FirstOrDefault(t => t.FileName.Contains(ThemeInternalName));
                    if (zipEntry != null)
                    {
                        using (var memoryStream = new MemoryStream())
                        {
                            // Extract theme
                            zipEntry.Extract(memoryStream);
                            // Rewound because Extract leaves the position at the end, and
                            // XDocument.Load must read from the start.
                            memoryStream.Position = 0;

                            // Parse XML file
                            XDocument inputDoc = XDocument.Load(memoryStream);

                            //Create a namespace manager for this XDocument
                            var mgr = XmlHelper.CreateNamespaceManager();

                            // normalize name from illegal characters
                            string themeName = _templateName;
                            // Both sets of characters are replaced with '-', so a template named
                            // 'Sales/Q1' becomes 'Sales-Q1'. That name is used for the colors,
                            // fonts and theme files and is the name stored in the register.
                            themeName = Path.GetInvalidFileNameChars().Aggregate(themeName, (current, singleChar) => current.Replace(singleChar, '-'));
                            themeName = Path.GetInvalidPathChars().Aggregate(themeName, (current, singleChar) => current.Replace(singleChar, '-'));

                            // Load or create a register for the oneffixx docucment themes

                            var themesRegisterDoc = File.Exists(s_themesRegister)
                                ? XDocument.Load(s_themesRegister)
                                : new XDocument(new XElement("Themes"));

                            // Add a relation to the downloaded template
                            if (themesRegisterDoc.Root != null)
                            {
                                // A new Theme element is appended on every run, and the register
                                // is saved before any theme file is written, so a failure further
                                // down still leaves this entry behind. GetTheme later uses the
                                // first element with a matching id.
                                var localThemeRegister = new XElement("Theme");
                                localThemeRegister.SetAttributeValue("id", _templateId);
                                localThemeRegister.SetAttributeValue("name", themeName);
                                themesRegisterDoc.Root.Add(localThemeRegister);
                                themesRegisterDoc.Save(s_themesRegister);
                            }

                            // Save Theme Colors: use theme name as filename of data file
                            var colorsRoot = inputDoc.XPathSelectElement("//a:clrScheme", mgr);
                            // The '//a:clrScheme' lookup depends on the 'a' prefix from the
                            // XmlHelper namespace manager. If the element or its name attribute is
                            // missing, the resulting exception ends the work in the catch below.
                            colorsRoot.Attribute("name").SetValue(themeName);
                            using (
                                var fileStream =
                                    new FileStream(
                                        Path.Combine(s_themeColorsPath,
                                            colorsRoot.Attribute("name").Value + XmlExtension), FileMode.Create))
                            {
                                // FileMode.Create replaces any existing file of the same name.
                                colorsRoot.Save(fileStream);
                            }

                            // Save Theme Fonts: use theme name as filename of data file
                            var fontsRoot = inputDoc.XPathSelectElement("//a:fontScheme", mgr);
                            fontsRoot.Attribute("name").SetValue(themeName);
                            using (
                                var fileStream =
                                    new FileStream(
                                        Path.Combine(s_themeFontsPath, fontsRoot.Attribute("name").Value + XmlExtension),
                                        FileMode.Create))
                            {
                                fontsRoot.Save(fileStream);
                            }

                            // Save Theme: rename the theme itself
                            if (inputDoc.Root != null)
                            {
                                // memoryStream is emptied and refilled with the renamed document,
                                // so it now holds the changed theme XML in place of the extracted
                                // one.
                                inputDoc.Root.Attribute("name").SetValue(themeName);

                                memoryStream.SetLength(0);
                                inputDoc.Save(memoryStream);
                            }

                            // Rewound so that the archive entry added below is read from the
                            // start.
                            memoryStream.Position = 0;

                            using (var themeStream = new MemoryStream())
                            {
                                // Import local theme
                                themeStream.Write(Resource.WordTheme, 0, Resource.WordTheme.Length);
                                themeStream.Position = 0;

                                // Resource.WordTheme provides the base .thmx archive, and only its
                                // theme1.xml entry is swapped out.
                                var zipLocalTheme = ZipFile.Read(themeStream);

                                // Replace existing entry with changed entry
                                ZipEntry zipLocalThemeEntry = zipLocalTheme.Entries.FirstOrDefault(t => t.FileName.Contains(ThemeInternalName));
                                if (zipLocalThemeEntry != null)
                                {
                                    zipLocalTheme.RemoveEntry(zipLocalThemeEntry);
                                    // The new entry keeps the file name of the entry it replaces,
                                    // and its data comes from memoryStream.
                                    zipLocalTheme.AddEntry(zipLocalThemeEntry.FileName, memoryStream);
                                }

                                // Save changes to theme file: use theme name as filename of theme file
                                using (
                                        var fileStream = new FileStream(Path.Combine(s_themePath, themeName + ThemeExtension),
                                            FileMode.Create))
                                {
                                    // Saved inside both using blocks so that the archive can still
                                    // read themeStream and memoryStream while it writes.
                                    zipLocalTheme.Save(fileStream);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception x)
            {
                // Every failure above, including one that happens after some files were written,
                // is only traced.
                Trace.TraceError("Could not publish theme: {0}", x.ToMessageStack());
            }
        }

        /// <summary>
        /// Removes all themes listed in the local themes register together with their colors and fonts
        /// and clears the register.
        /// </summary>
        public static void RemoveJalneTroThemes()
        {
            // Without a register there is no record of deployed themes, so nothing is removed.
            if (!File.Exists(s_themesRegister))
                return;
            XDocument register;
            try
            {
                register = XDocument.Load(s_themesRegister);
            }
            catch(Exception x)
            {
                // An unreadable register is deleted, but the theme files it listed stay on disk.
                Trace.TraceWarning("Error reading themes register: {0}", x.ToMessageStack());
                try
                {
                    File.Delete(s_themesRegister);
                }
                catch(Exception y)
                {
                    Trace.TraceError("Error removing register file: {0}", y.ToMessageStack());
                }
                return;
            }

            if (register.Root == null)
                return;

            // Each of the three files is deleted separately, so a failed deletion is traced as a
            // warning and the remaining deletions still run.
            foreach (var themeElement in register.Root.Descendants("Theme").ToList())
            {
                string themeName = themeElement.Attribute("name").Value;

                // Remove theme
                if (File.Exists(Path.Combine(s_themePath, themeName + ThemeExtension)))
                {
                    try
                    {
                        File.Delete(Path.Combine(s_themePath, themeName + ThemeExtension));
                    }
                    catch(Exception x)
                    {
                        Trace.TraceWarning("RemoveJalneTroThemes error: {0}", x);
                    }
                }

                // Remove theme color
                if (File.Exists(Path.Combine(s_themeColorsPath, themeName + XmlExtension)))
                {
                    try
                    {
                        File.Delete(Path.Combine(s_themeColorsPath, themeName + XmlExtension));
                    }
                    catch(Exception x)
                    {
                        Trace.TraceWarning("RemoveJalneTroThemes error: {0}", x);
                    }
                }

                // Remove theme fonts
                if (File.Exists(Path.Combine(s_themeFontsPath, themeName + XmlExtension)))
                {
                    try
                    {
                        File.Delete(Path.Combine(s_themeFontsPath, themeName + XmlExtension));
                    }
                    catch (Exception x)
                    {
                        Trace.TraceWarning("RemoveJalneTroThemes error: {0}", x);
                    }
                }
            }
            // RemoveAll drops the root's children and attributes, and the saved register is left
            // as an empty Themes element.
            register.Root.RemoveAll();
            register.Save(s_themesRegister);
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Returns the text of theme1.xml from the .thmx registered for themeId, or null when there
        /// is no register, no matching entry, or the archive cannot be read. Loading the register
        /// happens outside the try, so a malformed register throws to the caller.
        /// </summary>
        public string GetTheme(Guid themeId)
        {
            string result = null;

            if (File.Exists(s_themesRegister))
            {
                var register = XDocument.Load(s_themesRegister);
                if (register.Root != null)
                {
                    XElement themeRootElement =
                        register.XPathSelectElement("/Themes/Theme[@id = '" + themeId.ToString() + "']");
                    if (themeRootElement != null)
                    {
                        string themeName = themeRootElement.Attribute("name").Value;

                        try
                        {
                            using (var themeZip = new ZipFile(Path.Combine(s_themePath, themeName + ThemeExtension)))
                            {
                                var zipEntry =
                                    themeZip.Entries.FirstOrDefault(
                                        t => t.FileName.Contains(ThemeInternalName));
                                if (zipEntry != null)
                                {
                                    using (var memStream = new MemoryStream())
                                    {
                                        zipEntry.Extract(memStream);
                                        memStream.Position = 0;

                                        // StreamReader uses a byte order mark to detect the
                                        // encoding when one is present, and otherwise reads UTF-8.
                                        result = new StreamReader(memStream).ReadToEnd();
                                    }
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            Trace.TraceError("Could not read theme data. Exception: {0}", x.ToMessageStack());
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// No characters are replaced here. Passing the registered name, for example 'Sales-Q1',
        /// gives Sales-Q1.thmx in the Document Themes folder.
        /// </summary>
        public string GetThemePath(string themeName)
        {
            return Path.Combine(s_themePath, themeName + ThemeExtension);
        }
        #endregion
    }
}
