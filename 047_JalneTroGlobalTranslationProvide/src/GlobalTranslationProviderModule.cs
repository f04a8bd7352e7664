/*
 * Provides a MEF/Prism module that loads the global translation map, publishes its sorted keywords
 * to the document function register, and offers export and import commands for the translation
 * configuration. The map is rebuilt whenever the repository proxy reports changed
 * GlobalTranslation rows. Export renders the configuration XML to CSV through the converter and
 * writes it as UTF-8 to a user-chosen file. Import parses a semicolon-delimited CSV into a new
 * TranslationMap XML string and hands it to the command callback. Both commands report their
 * outcome in message boxes, and exceptions are traced rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Win32;
using JalneTro.Core.JalneTroService;
using JalneTro.Core.Repository;
using JalneTro.Core.Repository.DataTable;
using JalneTro.DocumentEngine.Pipeline.Infrastructure;
using JalneTro.GlobalTranslationProvider.Resources;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.Helper;

namespace JalneTro.GlobalTranslationProvider
{
    [Export(typeof(IFunctionModule))]
    [ModuleExport("GlobalTranslationProvider", typeof(IFunctionModule))]
    public class GlobalTranslationProviderModule : Server.GlobalTranslationProvider.GlobalTranslationProviderModule
    {
        /// <summary>
        /// Holds the command list once it has been built, so later reads of ConfigurationCommands
        /// return the same two instances.
        /// </summary>
        private List<ConfigurationCommand> _configurationCommands;
        private readonly IRepositoryProxy _repositoryProxy;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// This field is filled by MEF property injection after construction, not by the
        /// constructor.
        /// </summary>
        [Import]
        private IDocumentFunctionModuleRegister _moduleRegister;

        [ImportingConstructor]
        public GlobalTranslationProviderModule(IRepositoryProxy repositoryProxy, IEventAggregator eventAggregator)
        {
            _repositoryProxy = repositoryProxy;
            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<ProxyDataTableChangedEvent<GlobalTranslation, Guid>>().Subscribe(arg =>
            {
                // The translations are rebuilt only when the change event carries at least one
                // data object; a null or empty payload is ignored.
                if(arg.GetDataObjects()?.Any() ?? false)
                {
                    InitializeTranslations();
                }
            });
        }

        /// <summary>
        /// The list is built lazily on first access. The export command ignores the callback. The
        /// import command calls it only when parsing succeeded, passing the new configuration XML.
        /// </summary>
        public override IEnumerable<ConfigurationCommand> ConfigurationCommands => _configurationCommands ??
                                                                                   (_configurationCommands =
                                                                                       new List<ConfigurationCommand>(2)
                                                                                       {
                                                                                           new ConfigurationCommand
                                                                                           {
                                                                                               FontAwesomeIcon = 0xf019,
                                                                                               HasIcon = true,
                                                                                               Tooltip = Resources
                                                                                                   .Resources
                                                                                                   .ButtonExport,
                                                                                               Text = Resources.Resources
                                                                                                   .ButtonExport,
                                                                                               Execute = (services,
                                                                                                   config, callback) =>
                                                                                               {
                                                                                                   ExportTranslationConfigAsCsv(
                                                                                                       config);
                                                                                               }
                                                                                           },
                                                                                           new ConfigurationCommand
                                                                                           {
                                                                                               FontAwesomeIcon = 0xf093,
                                                                                               HasIcon = true,
                                                                                               Tooltip = Resources
                                                                                                   .Resources
                                                                                                   .ButtonImport,
                                                                                               Text = Resources.Resources
                                                                                                   .ButtonImport,
                                                                                               Execute = (services,
                                                                                                   config, callback) =>
                                                                                               {
                                                                                                   if(ImportTranslationCsv(
                                                                                                          out string newConfiguration))
                                                                                                   {
                                                                                                       callback(
                                                                                                           newConfiguration);
                                                                                                   }
                                                                                               }
                                                                                           }
                                                                                       });

        protected override void InitializeTranslations()
        {
            // The base map is loaded for the LCID of the default document language before the keys
            // are read.
            base.InitializeTranslations(_repositoryProxy.GetDefaultDocumentLanguage().LCID);
            using(TranslationMapLock.AcquireReadLock())
            {
                // The keys are copied while the read lock is held and are sorted on the copy, so
                // the register receives an independent ordered list.
                List<string> keywordsList = TranslationMap.Keys.ToList();
                keywordsList.Sort();
                _moduleRegister.TranslationProviderKeywords = keywordsList;
            }
        }

        private void ExportTranslationConfigAsCsv(string configuration)
        {
            var fileDialog = new SaveFileDialog {DefaultExt = "*.csv", Filter = "CSV | *.csv"};
            // The dialog result is not inspected; a cancel is detected through the empty FileName
            // below.
            fileDialog.ShowDialog();

            if(string.IsNullOrWhiteSpace(fileDialog.FileName))
            {
                return;
            }

            var converter = new Converter.TranslationConfigurationToCsvConverter();
            try
            {
                using(Stream fileStream = fileDialog.OpenFile())
                {
                    // No target type, parameter or culture is passed, so the stylesheet runs
                    // without XSLT parameters.
                    object content = converter.Convert(configuration, null, null, null);
                    // The writer is not disposed; Flush pushes the buffered text into the file
                    // stream before the using block closes it. Encoding.UTF8 causes a byte-order
                    // mark to be written at the start of the file.
                    var writer = new StreamWriter(fileStream, Encoding.UTF8);
                    writer.Write(content);
                    writer.Flush();
                }
            }
            catch(Exception ex)
            {
                // Any failure while opening, converting or writing is traced and shown to the
                // user. The success message appears only after the whole write has completed.
                System.Diagnostics.Trace.TraceError("Problem exporting configuration: " + ex);
                MessageBox.Show(Resources.Resources.ExportFailMessage, Resources.Resources.ButtonExport,
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            MessageBox.Show(Resources.Resources.ExportSuccessMessage, Resources.Resources.ButtonExport,
                            MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private bool ImportTranslationCsv(out string newConfiguration)
        {
            // newConfiguration stays null on every path that returns false.
            newConfiguration = null;
            var fileDialog = new OpenFileDialog { DefaultExt = "*.csv", Filter = "CSV | *.csv" };
            fileDialog.ShowDialog();

            if (string.IsNullOrWhiteSpace(fileDialog.FileName))
            {
                return false;
            }

            try
            {
                // This pre-check opens the file separately through the lazy ReadLines iterator.
                // Any stops after the first line and disposes the stream, so an empty file is
                // rejected before the CSV parse.
                if(!ReadLines(fileDialog.OpenFile, Encoding.UTF8).Any())
                {
                    MessageBox.Show(Resources.Resources.ImportFailMessage, Resources.Resources.ButtonImport,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                var csvLines = new List<List<string>>();
                using(Stream inputStream = fileDialog.OpenFile())
                {
                    // Fields are split on semicolons; the file is opened a second time for this
                    // pass.
                    var reader = new CsvReader(inputStream, (int)inputStream.Length) {Delimiter = ';'};
                    while(reader.Read())
                    {
                        var entries = new List<string>();
                        for(int i = 0; i < reader.FieldCount; i++)
                        {
                            entries.Add(reader[i]);
                        }
                        // Only rows with at least two fields and a non-blank group and keyword are
                        // kept. This filter also applies to the header row.
                        if(entries.Count() > 1 && !string.IsNullOrWhiteSpace(entries[0]) &&
                           !string.IsNullOrWhiteSpace(entries[1]))
                        {
                            csvLines.Add(entries.ToList());
                        }
                    }
                }

                // The first kept row is treated as the header. If no row survived the filter, the
                // indexing throws and the catch below reports failure.
                List<string> languages = csvLines[0];
                csvLines.RemoveAt(0);
                // The header needs the group and keyword columns plus at least one more column.
                if(languages.Count < 3)
                {
                    MessageBox.Show(Resources.Resources.ImportFailMessage, Resources.Resources.ButtonImport,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // Stripping the first two columns and the last one leaves only the columns used as
                // lcid values. For example, the header "Group;Key;1031;1033;Comment" leaves [1031,
                // 1033]. With exactly three header columns the list ends up empty.
                languages.RemoveRange(0, 2);
                languages.RemoveAt(languages.Count - 1);
                var newTranslations = new XElement("TranslationMap");
                foreach (List<string> entries in csvLines)
                {
                    AddCsvValues(entries, newTranslations, languages);
                }

                // The result has a TranslationMap root with group elements, data elements under
                // them, and value and comment elements inside each data element.
                newConfiguration = newTranslations.ToString();
                MessageBox.Show(Resources.Resources.ImportSuccessMessage, Resources.Resources.ButtonImport,
                                MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }
            catch(Exception ex)
            {
                System.Diagnostics.Trace.TraceError("Csv import error: {0}", ex);
                MessageBox.Show(Resources.Resources.ImportFailMessage, Resources.Resources.ButtonImport,
                                MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return false;
        }

        private static void AddCsvValues(List<string> entries, XElement rootElement, List<string> languages)
        {
            // A row must have exactly one cell per language plus group, keyword and comment;
            // otherwise it is silently skipped. For example, with two languages only five-field
            // rows are used.
            if (entries.Count != languages.Count + 3)
            {
                return;
            }

            string groupName = entries[0];
            string keywordName = entries[1];
            // This mutates the caller's list. What remains is one value per language followed by
            // the comment.
            entries.RemoveRange(0, 2);

            // Rows with the same group name are merged under one group element. Repeating a
            // keyword inside a group appends to the existing data element, so duplicate rows add
            // further value elements for the same lcid.
            XElement groupElement = rootElement.Elements("group").FirstOrDefault(x => (string)x.Attribute("name") == groupName);
            if (groupElement == null)
            {
                groupElement = new XElement("group", new XAttribute("name", groupName));
                rootElement.Add(groupElement);
            }

            XElement dataElement =
                groupElement.Elements("data").FirstOrDefault(x => (string)x.Attribute("name") == keywordName);
            if (dataElement == null)
            {
                dataElement = new XElement("data", new XAttribute("name", keywordName));
                groupElement.Add(dataElement);
            }

            // The last entry is the comment and is excluded here. Index i lines up with
            // languages[i], and blank cells produce no value element.
            for (int i = 0; i < entries.Count - 1; i++)
            {
                if (!string.IsNullOrWhiteSpace(entries[i]))
                {
                    dataElement.Add(new XElement("value", new XAttribute("lcid", languages[i]), entries[i]));
                }
            }

            // The comment element is added only when the last cell is non-blank.
            if (!string.IsNullOrWhiteSpace(entries.Last()))
            {
                dataElement.Add(new XElement("comment", entries.Last()));
            }
        }

        /// <summary>
        /// The stream is only requested from the provider when enumeration starts. It is disposed
        /// when enumeration finishes or the enumerator is disposed early, as Any does.
        /// </summary>
        private IEnumerable<string> ReadLines(Func<Stream> streamProvider, Encoding encoding)
        {
            using(Stream stream = streamProvider())
            using(var reader = new StreamReader(stream, encoding))
            {
                string line;
                while((line = reader.ReadLine()) != null)
                    yield return line;
            }
        }
    }
}
