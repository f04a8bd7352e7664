using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;

using JalneTro.Shared.Helper;
using JalneTro.Shared.Stylesheet;

namespace JalneTro.Shared.Connect
{
    public class JalneTroConnectAnalyser
    {
        private readonly IFileSystem _fileSystem;
        private readonly HttpClient _httpClient;

        public JalneTroConnectAnalyser(IFileSystem fileSystem, HttpClient httpClient)
        {
            this._fileSystem = fileSystem;
            this._httpClient = httpClient;
        }

        public JalneTroConnectAnalyser(HttpClient client) : this(new FileSystem(), client)
        {
        }

        public ConnectBatchAnalysis FromXml(string connectXml, int defaultDocumentLanguageId)
        {
            // Raw XML skips stylesheet conversion and validation, and default commands are never
            // added.
            return Analyse(connectXml, connectXml, defaultDocumentLanguageId, true);
        }

        public async Task<ConnectBatchAnalysis>
            FromUriAsync(string connectUrl, bool validateConnector, string interfaceType, string interfaceVersion, string interfaceConfiguration, int defaultDocumentLanguageId)
        {
            System.Diagnostics.Trace.TraceInformation($"JalneTroConnectAnalyser invoked for URI: '{connectUrl}'");
            // Any HTTP failure status surfaces as an exception from GetStringAsync.
            var xml = await _httpClient.GetStringAsync(connectUrl);

            return InvokeConnectConverter(xml, validateConnector, interfaceType, interfaceVersion, interfaceConfiguration, defaultDocumentLanguageId);
        }

        public async Task<ConnectBatchAnalysis> FromFileAsync(string connectFilePath, bool validateConnector, string interfaceType, string interfaceVersion, string interfaceConfiguration, int defaultDocumentLanguageId)
        {
            System.Diagnostics.Trace.TraceInformation($"JalneTroConnectAnalyser invoked for path: '{connectFilePath}'");
            if (!this._fileSystem.File.Exists(connectFilePath))
            {
                throw new FileNotFoundException("JalneTroConnect File not found.", connectFilePath);
            }

            // The file is read twice: once to sniff the declared encoding from its first line,
            // then fully with that encoding.
            var encoding = await DetectEncodingFromXmlAsync(connectFilePath);
            string connectFileContent;

            using (var reader = new StreamReader(this._fileSystem.File.OpenRead(connectFilePath), encoding))
            {
                connectFileContent = await reader.ReadToEndAsync();
            }

            var result = InvokeConnectConverter(connectFileContent, validateConnector, interfaceType, interfaceVersion, interfaceConfiguration, defaultDocumentLanguageId);
            result.InputFilePath = connectFilePath;
            return result;
        }

        private ConnectBatchAnalysis InvokeConnectConverter(string possibleConnect, bool validateConnector, string interfaceType, string interfaceVersion, string interfaceConfiguration, int defaultDocumentLanguageId)
        {
            // Try to parse the Connect file, fails (and wraps into CData) if non-XML data is given:
            var document = this.ParseXmlOrWrappedXml(possibleConnect);

            // Initialize the converter with the given or detected stylesheet version (stylesheet connect files have
            // been discontinued with V6, but are still offered as a backward compatible service)
            var converter = new JalneTroConnectConverter(interfaceType, interfaceVersion, interfaceConfiguration);

            // With no interface type, the converter returns the parsed root unchanged.
            var connect = converter.Convert(document.Root).ToString();
            System.Diagnostics.Trace.TraceInformation($"Connect Received:\r\n{connect}");

            if (validateConnector)
            {
                var result = new ConnectBatchAnalysis();

                // The input file declares the connector namespace and version, which may differ from the effectively
                // used ones, so a plain XSD validation wouldn't work:
                int version = RemoveConnectorNamespace(ref connect);

                // Validate the given (or converted) Connect file for syntactic correctness:
                result.ValidationError = ValidateConnector(connect, version);
                // With validation requested, no entries are analysed; the result only carries
                // ValidationError.
                return result;
            }

            // The converted XML is analysed, while the pre-conversion document is kept as the
            // input record.
            return this.Analyse(connect, document.ToString(), defaultDocumentLanguageId);
        }

        private XDocument ParseXmlOrWrappedXml(string fileInput)
        {
            try
            {
                return XDocument.Parse(fileInput);
            }
            catch (Exception)
            {
                // Non-XML input is wrapped so an interface stylesheet can still read it as text;
                // input containing "]]>" would make this second parse throw too.
                var xmlInput = $"<Root><![CDATA[{fileInput}]]></Root>";
                System.Diagnostics.Trace.TraceInformation("The connect file failed to parse as xml. The data is now wrapped in a CData tag inside a root tag");
                return XDocument.Parse(xmlInput);
            }
        }

        internal ConnectBatchAnalysis Analyse(string connectXml, string inputFile, int defaultDocumentLanguageId, bool suppressAnyDefaultCommands = false)
        {
            var result = new ConnectBatchAnalysis
            {
                InputFile = inputFile,
                InputConnect = connectXml
            };

            var batch = DeserializeXmlToJalneTroConnectBatch(connectXml);
            if (null != batch)
            {
                result.DetectedVersion = ConnectBatchAnalysis.KnownVersions.V1BatchConnect;
                result.BatchSettings = batch.Settings;
                result.BatchCommands = batch.Commands;
            }
            else
            {
                // Try to parse the Connect XML as single-entry Connect file (supported since V2.8):
                result.DetectedVersion = ConnectBatchAnalysis.KnownVersions.LegacyConnect;
                var connect = XmlHelper.DeserializeNotStrict<JalneTroConnect>(connectXml);
                if (null != connect)
                {
                    batch = new JalneTroConnectBatch
                    {
                        Entries = new List<JalneTroConnect> { connect }
                    };
                }
                else
                {
                    // Neither batch nor single-entry deserialization succeeded.
                    throw new ArgumentException($"JalneTro Connect File Syntax Error: {connectXml}");
                }
            }

            var index = 0;
            foreach (var connect in batch.Entries)
            {
                // Defaults are only considered when the batch declares no batch-level commands.
                var useCommonCommands = !batch.Commands.Any();
                if (suppressAnyDefaultCommands)
                {
                    useCommonCommands = false;
                }

                result.ConnectAnalyses.Add(this.AnalyseSingle(connect, defaultDocumentLanguageId, index, useCommonCommands));
                ++index;
            }

            return result;
        }

        /// <summary>
        /// Returns 1 when the namespace is absent. For a declaration ending in
        /// ".../JalneTroConnectBatch/2", the text after the last slash minus the closing quote
        /// gives 2; an unparsable suffix yields 0 because TryParse overwrites the value.
        /// </summary>
        private static int RemoveConnectorNamespace(ref string xml)
        {
            int version = 1;

            if (!String.IsNullOrEmpty(xml))
            {
                if (xml.Contains(@" xmlns=""http://schema.connect.example/JalneTroConnectBatch/"))
                {
                    int pos = xml.IndexOf(@" xmlns=""http://schema.connect.example/JalneTroConnectBatch/", StringComparison.InvariantCulture);
                    // Length runs from the leading space through the closing quote of the xmlns
                    // value, so the whole attribute is removed.
                    int length = xml.IndexOf('\"', pos + @" xmlns=""http://schema.connect.example/JalneTroConnectBatch/".IndexOf('\"') + 1) - pos + 1;
                    string declaration = xml.Substring(pos, length);

                    int vpos = declaration.LastIndexOf('/') + 1;
                    int.TryParse(declaration.Substring(vpos, declaration.Length - vpos - 1), out version);

                    // Replace removes every identical occurrence, not just the first.
                    xml = xml.Replace(declaration, "");
                }
            }
            return version;
        }

        /// <summary>
        /// Validates the specified connect XML against the Connect XSD.
        /// </summary>
        /// <param name="xml">The connect XML. Should have been converted and unwrapped from the connector namespace already.</param>
        /// <returns>Empty string on success, validation error message(s) on failure.</returns>
        private static string ValidateConnector(string xml, int version)
        {
            string allErrors = "";

            // Read connect schema:
            XmlReader xmlReader = new XmlTextReader(ContentInStylesheetLoader.GetStreamFor("JalneTroConnect_v" + version.ToString() + ".xsd"));

            // Create schema set:
            var validXsds = new XmlSchemaSet();

            // Add valid xsd:
            validXsds.Add("", xmlReader);

            // Errors are accumulated, one per line, instead of stopping at the first; an empty
            // string means valid.
            XDocument.Parse(xml).Validate(validXsds, (o, e) =>
            {
                allErrors += $"{e.Message}\n";
            });

            return allErrors;
        }

        private async Task<Encoding> DetectEncodingFromXmlAsync(string filePath)
        {
            string xmlHeader;
            using (var reader = new StreamReader(this._fileSystem.File.OpenRead(filePath)))
            {
                xmlHeader = await reader.ReadLineAsync();
            }

            if (xmlHeader != null && xmlHeader.StartsWith("<?"))
            {
                // Only the first line is inspected, so a declaration spread over lines or preceded
                // by other text falls back to UTF-8.
                var match = Regex.Match(xmlHeader, @"[eE]ncoding=""(.[^""]+)""");
                if (match.Success && match.Groups.Count == 2)
                {
                    var encoding = match.Groups[1].Value;

                    try
                    {
                        return Encoding.GetEncoding(encoding);
                    }
                    catch (ArgumentException)
                    {
                        // ignore illegal encoding name
                    }
                }
            }

            return Encoding.UTF8;
        }

        private static JalneTroConnectBatch DeserializeXmlToJalneTroConnectBatch(string xml)
        {
            // The version is discarded here; stripping is only needed so the namespace-free
            // serializer can match elements.
            RemoveConnectorNamespace(ref xml);
            return XmlHelper.DeserializeNotStrict<JalneTroConnectBatch>(xml);
        }

        /// <summary>
        /// Mutates the given entry: it may set its language and append default commands.
        /// </summary>
        internal ConnectAnalysis AnalyseSingle(JalneTroConnect connect, int defaultDocumentLanguageId, int entryIndex, bool useCommonCommands = true)
        {
            // Apply the default document language, if none is defined:
            if (connect.Arguments.LanguageLcid.GetValueOrDefault() <= 0)
            {
                connect.Arguments.LanguageLcid = defaultDocumentLanguageId;
            }

            // [OOCO-890]: automatically add the right contect commands when New or Update is set.
            var connectAnalysis = new ConnectAnalysis
            {
                Connect = connect,
                EntryIndex = entryIndex
            };

            var arguments = connectAnalysis.Connect.Arguments;
            // Treated as creation when a non-empty template id or tag filter is given, or when no
            // template id, tags or document location are given at all; everything else is an
            // update.
            if ((arguments.TemplateId.HasValue && (arguments.TemplateId.Value != System.Guid.Empty)) ||
                ((null != arguments.TemplateTagFilter && arguments.TemplateTagFilter.Count > 0) ||
                 (!arguments.TemplateId.HasValue && ((arguments.TemplateTagFilter?.Count ?? 0) == 0 && String.IsNullOrWhiteSpace(arguments.DocumentLocation)))))
            {
                connectAnalysis.Action = arguments.Editor
                    ? ConnectAnalysis.ConnectActions.EditTemplate
                    : ConnectAnalysis.ConnectActions.CreateNewDocument;

                // check if commands ARE NOT the "API" default commands but SOME default command
                if (useCommonCommands)
                {
                    // get all commands (remove recursion)
                    var all = connect.Commands.SelectManyRecursive(c => (c as CommandFilter)?.Commands).ToList();

                    // if common commands are requested and no single app default command is given, then fill the commands
                    if (all.All(x => x.Name != KnownConnectCommands.DefaultProcess))
                    {
                        connect.Commands.AddRange(CommonCommands.ApiSingleNewDocumentCommands());
                    }
                }
            }
            else
            {
                connectAnalysis.Action = ConnectAnalysis.ConnectActions.UpdateExistingDocument;

                if (useCommonCommands)
                {
                    // Update defaults are only added when a location exists and the entry has no
                    // commands of its own.
                    if (!string.IsNullOrWhiteSpace(arguments.DocumentLocation) && !connect.Commands.Any())
                    {
                        // Custom commands are not defined, so define the common update commands
                        connect.Commands.AddRange(CommonCommands.ApiSingleUpdateDocumentCommands(arguments.DocumentLocation));
                    }
                }
            }

            return connectAnalysis;
        }

        /// <summary>
        /// Parses "{key=value}" into trimmed parts, e.g. " { a = b } " gives ("a","b"). Anything
        /// not braced, shorter than four characters, or not containing exactly one '=' yields two
        /// empty strings.
        /// </summary>
        public static (string key, string value) AnalyseConnectQuery(string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return (string.Empty, string.Empty);
            }

            input = input.Trim();

            if (!input.StartsWith("{") || !input.EndsWith("}"))
            {
                return (string.Empty, string.Empty);
            }

            if (input.Length < 4)
            {
                return (string.Empty, string.Empty);
            }

            input = input.Substring(1, input.Length - 2);
            var keyValue = input.Split('=');
            if (keyValue.Length != 2)
            {
                return (string.Empty, string.Empty);
            }

            return (keyValue[0].Trim(), keyValue[1].Trim());
        }

        /// <summary>
        /// Represents a completely analyzed connect input (both batch and single-entry connect).
        /// </summary>
        public class ConnectBatchAnalysis
        {
            public ConnectBatchAnalysis()
            {
                this.BatchCommands = new List<Command>();
                this.BatchSettings = new List<SettingValue>();
                this.ConnectAnalyses = new List<ConnectAnalysis>();
            }

            public enum KnownVersions
            {
                LegacyConnect = 0,
                V1BatchConnect = 1
            }

            /// <summary>
            /// Gets or sets the connect file version detected.
            /// </summary>
            public KnownVersions DetectedVersion { get; set; }

            /// <summary>
            /// Gets or sets the connect analyses related to every entry in the file.
            /// </summary>
            public IList<ConnectAnalysis> ConnectAnalyses { get; set; }

            /// <summary>
            /// Gets or sets the batch settings.
            /// </summary>
            public IList<SettingValue> BatchSettings { get; set; }

            public IList<Command> BatchCommands { get; set; }

            /// <summary>
            /// Gets or sets the original connect input XML
            /// </summary>
            public string InputFile { get; set; }

            /// <summary>
            /// Gets or sets the original input file path (if available)
            /// </summary>
            public string InputFilePath { get; set; }

            public string InputConnect { get; set; }

            /// <summary>
            /// Gets or sets the connect validation error, if validation was requested.
            /// </summary>
            public string ValidationError { get; set; }
        }

        /// <summary>
        /// Represents a single connect entry analysis. All required / useful data is set and ready to create an action.
        /// </summary>
        public class ConnectAnalysis
        {
            public enum ConnectActions
            {
                CreateNewDocument = 0,
                UpdateExistingDocument,
                EditTemplate
            }

            /// <summary>
            /// Gets or sets the original Connect entry.
            /// </summary>
            public JalneTroConnect Connect { get; set; }

            public ConnectActions Action { get; set; }

            public int EntryIndex { get; set; }
        }
    }
}
