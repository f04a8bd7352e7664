/*
 * Runs one user command that saves the current Word document to a temporary .docx file, starts an
 * external program on it, and then posts form values to a web endpoint. The program and the
 * endpoint are configured in the ARTSConfiguration and PUMConfiguration sections. Execute drives
 * the sequence: it builds the configuration, saves the file, calls CallARTS and then UpdatePUM,
 * and deletes the file only after both succeed. Both calls read a Command element, treat
 * active="false" as an immediate success and build their arguments through FormatArgument.
 * FormatArgument takes each value from the configuration text or from a document node, then
 * applies quoting and the {file} and {date} placeholders.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.Core.Helper;
using JalneTro.Core.WaitDialog;
using JalneTro.Shared.Document;
using JalneTro.Shared.DocumentFunction;
using JalneTro.Shared.NetStandard;
using JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.ARTS.Resources;
using JalneTro.DocumentEngine.Documents.Word;
using JalneTro.DocumentEngine.Pipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml;
using Image = System.Drawing.Image;

namespace JalneTro.ARTS
{
    [ModuleExport("ARTSModule", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class ARTSModule : BaseDocumentFunctionModule
    {
        /// <summary>
        /// Holds the single command this module offers, bound to Alt+I; its Command string must
        /// match the case label in Execute or the command falls through to the default branch.
        /// </summary>
        static readonly List<DocumentFunctionUserCommand> ArtsUserCommands = new List<DocumentFunctionUserCommand>
        {
            new DocumentFunctionUserCommand
            {
                Command = "ARTSUpdateCommand",
                Image = GetPNGBytes(Resources.Resources.Icon),
                Name = "ARTSUpdateCommand",
                Label = Resources.Resources.ArtsCommandTitle,
                Shortcut = new Shortcut
                {
                    Key = System.Windows.Input.Key.I,
                    Modifiers = ModifierKeys.Alt
                }
            }
        };

        public const string ModuleName = "ARTSModule";

        #region Properties
        /// <summary>
        /// Reads the default configuration from an embedded resource whose name is built from this
        /// class's namespace plus the relative path.
        /// </summary>
        public override string DefaultConfiguration => GetDefaultConfigurationFromResource(typeof(ARTSModule).Namespace + ".Configuration.defaultconfig.xml");
        public override Guid Id => Guid.Parse("70633336-92fb-4a46-a899-0845469a8166");
        public override string Name => ModuleName;
        public override string DisplayName => Resources.Resources.DisplayName;
        public override string Description => Resources.Resources.Description;
        public override string Version => "1.0";
        /// <summary>
        /// Limits the module to the three Word template kinds listed here.
        /// </summary>
        public override Guid[] MetaTemplateIds => new[]
        {
            WordTemplate.ID,
            WordVirtualTemplate.ID,
            WordLayoutTemplate.ID
        };

        public override IEnumerable<DocumentFunctionUserCommand> UserCommands => ArtsUserCommands;
        #endregion

        #region Methods
        /// <summary>
        /// Handles only "ARTSUpdateCommand"; any other command is logged and the untouched OK
        /// result is returned. A failure of the external program or of the web call shows an error
        /// box and returns Cancelled, while smaller problems are added to the result as warnings.
        /// </summary>
        public override ExecutionResult Execute(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, string configuration)
        {
            var result = ExecutionResult.OK();
            // With no command in the context, a fresh OK is returned so the pipeline continues
            // rather than failing.
            var command = GetCommand(context);
            if (command == null)
            {
                Trace.TraceWarning(Name + ": Missing command");
                return ExecutionResult.OK();
            }

            var windowHandle = context.GetService<IDocumentFunctionArgs>().WindowHandle;

            switch (command)
            {
                case ("ARTSUpdateCommand"):
                {
                    // Every later step needs the parsed configuration XML, so nothing runs unless
                    // its result type is OK.
                    var configurationResult = CreateConfiguration(GetCurrentConfiguration(configuration));
                    result.Merge(configurationResult);
                    if (configurationResult.GetResultType(true) == ExecutionResultType.OK)
                    {
                        // The custom XML part is passed to both calls so that arguments and the
                        // PUM URL can be resolved from document nodes by elementId.
                        var documentPart =
                        content.GetCurrentTemplateData<ICustomXmlStore>()
                            .GetCustomXmlPart<JalneTroDocumentPart>();

                        // The dialog is started before the file is written, so each branch below
                        // that returns or ends must stop it itself.
                        WaitDialogController.Start(JalneTro.ARTS.Resources.Resources.WaitDialogMessageSaveInARTS, windowHandle, false);

                        var filenameresult = SaveTemporaryFile(content);
                        result.Merge(filenameresult);
                        if (filenameresult.GetResultType(true) == ExecutionResultType.OK)
                        {
                            // The external program must finish, or be marked inactive, before the
                            // PUM update is attempted; a false return ends the command here.
                            var callArtsResult = CallARTS(filenameresult.Value, configurationResult.Value.Xml,
                                documentPart);
                            if (!callArtsResult)
                            {
                                WaitDialogController.Stop(true, true);
                                DialogHelper.MessageBox(windowHandle,
                                    JalneTro.ARTS.Resources.Resources.MessageBoxTextARTSError,
                                    JalneTro.ARTS.Resources.Resources.MessageBoxTitleARTSError,
                                    DialogHelper.MessageBoxOptions.OkOnly
                                );
                                return ExecutionResult.Cancelled();
                            }
                            // The same dialog is reused with a new message for the second step
                            // instead of being restarted.
                            WaitDialogController.SetMessage(JalneTro.ARTS.Resources.Resources.WaitDialogMessageUpdatePUM);
                            var pumResult = UpdatePUM(filenameresult.Value, configurationResult.Value.Xml,
                                documentPart);
                            if (!pumResult)
                            {
                                WaitDialogController.Stop(true, true);
                                DialogHelper.MessageBox(windowHandle,
                                    JalneTro.ARTS.Resources.Resources.MessageBoxTextARTSError,
                                    JalneTro.ARTS.Resources.Resources.MessageBoxTitleARTSError,
                                    DialogHelper.MessageBoxOptions.OkOnly
                                );
                                return ExecutionResult.Cancelled();
                            }

                            WaitDialogController.Stop(true, true);

                            // Failing to delete the temporary file only adds a warning, because
                            // the document has already been processed by both steps.
                            try
                            {
                                File.Delete(filenameresult.Value);
                            }
                            catch (Exception ex)
                            {
                                var message = $"ARTSModule: Error removing temporary file {filenameresult.Value}: {ex}";
                                result.AddWarning(message, message);
                            }
                        }
                        else
                        {
                            WaitDialogController.Stop(true, true);
                        }
                    }
                    break;
                }
                default:
                {
                    Trace.WriteLine(Name + ": Command '" + command + "' not handled");
                    break;
                }
            }

            return result;
        }

#region ARTS

            /// <summary>
            /// Writes the current template bytes to a new temp path ending in .docx. A write
            /// failure still returns an OK-typed result with a null value and a warning, so Execute
            /// relies on GetResultType(true) to skip the remaining steps.
            /// </summary>
            private ExecutionResult<string> SaveTemporaryFile( TemplatePipeline.ContentContainer content)
            {
                var file = Path.GetTempFileName()+".docx";
                try
                {
                    File.WriteAllBytes(file, content.GetCurrentTemplateData<byte[]>());

                    Trace.TraceInformation("ARTSModule: Successfully written temporary file {0}", file);
                    return ExecutionResult<string>.OK(file);
                }
                catch (Exception ex)
                {
                    var message = $"ARTSModule: Error saving temporary file to {file}: {ex}";
                    return ExecutionResult<string>.OK(null).AddWarning(message, message);
                }
            }

            /// <summary>
            /// Returns false when the configuration, command or executable is missing, or when the
            /// process cannot start or runs too long; it returns true when the command is inactive
            /// or the process exits within the time limit. The exit code is not examined.
            /// </summary>
            private static bool CallARTS(string file, XDocument configuration, JalneTroDocumentPart documentPart)
            {
                if (configuration == null || configuration.Root == null)
                {
                    return false;
                }

                // The leading // matches the first Command under an ARTSConfiguration element at
                // any depth of the configuration.
                var artsCommand = configuration.Root.XPathSelectElement("//ARTSConfiguration/Command");
                if (artsCommand == null)
                {
                    Trace.TraceWarning("ARTSModule: No ARTS command found");
                    return false;
                }

                // active flag
                if (artsCommand.Attribute("active") != null && bool.TryParse(artsCommand.Attribute("active").Value, out bool active) && !active)
                {
                    Trace.TraceInformation("ARTSModule: Inactive ARTS command");
                    return true;
                }


                // The first Uri element under the command names what to start; its text is read
                // through the explicit string conversion.
                var executable = (string)artsCommand.XPathSelectElement(".//Uri");
                if (string.IsNullOrWhiteSpace(executable))
                {
                    Trace.TraceWarning("ARTSModule: Missing executable");
                    return false;
                }


                // Joins the formatted arguments with single spaces and drops blank ones. For
                // example, name="-in" with text "{file}" followed by an empty argument yields "-in
                // C:\...\tmpX.tmp.docx".
                var artsArguments = artsCommand.XPathSelectElements(".//Argument")
                    .Aggregate("", (current, newParam) =>
                    {
                        var formattedArg = FormatArgument(newParam, documentPart, file, true);
                        return string.IsNullOrWhiteSpace(formattedArg)
                            ? current
                            : (string.IsNullOrWhiteSpace(current) ? formattedArg : current + " " + formattedArg);
                    });

                try
                {
                    // With UseShellExecute set, the Uri may be anything the shell can open, not
                    // only an executable, and the window is requested hidden.
                    var processStartInfo = new ProcessStartInfo(executable, artsArguments)
                    {
                        UseShellExecute = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    Trace.TraceInformation("ARTSModule: Starting execution: {0} with arguments: {1}",
                        processStartInfo.FileName, processStartInfo.Arguments);

                    var process = Process.Start(processStartInfo);

                    if (process == null)
                    {
                        return false;
                    }

                    // Waits at most 30000 ms, which is 30 seconds; a process still running after
                    // that counts as a failure but is left running.
                    if (!process.WaitForExit(30000))
                    {
                        Trace.TraceWarning("ARTSModule: Timout executing command");
                        return false;
                    }

                    return true;
                }
                catch (Exception e)
                {
                    Trace.TraceError("ARTSModule: Error calling ARTS: {0}", e);
                    return false;
                }
            }

            /// <summary>
            /// Posts the formatted arguments as form fields to the configured URL. It returns false
            /// when the configuration, command or Uri is missing or the request throws, and true
            /// when the command is inactive or a response arrives.
            /// </summary>
            private static bool UpdatePUM(string file, XDocument configuration, JalneTroDocumentPart documentPart)
            {
                if (configuration == null || configuration.Root == null)
                {
                    return false;
                }
                
                var artsCommand = configuration.Root.XPathSelectElement("//PUMConfiguration/Command");
                if (artsCommand == null)
                {
                    Trace.TraceWarning("ARTSModule: No PUM command found");
                    return false;
                }

                // active flag
                if (artsCommand.Attribute("active") != null && bool.TryParse(artsCommand.Attribute("active").Value, out bool active) && !active)
                {
                    Trace.TraceInformation("ARTSModule: Inactive PuM command");
                    return true;
                }


                var executable = artsCommand.XPathSelectElement(".//Uri");
                string pumUrl = null;
                if (executable != null)
                {
                    // The Uri text is the fallback URL, used whenever no elementId is given or the
                    // referenced node is not a TextNode.
                    pumUrl = executable.Value;
                    // maybe it's an element reference
                    var elementId = (string)executable.Attribute("elementId");
                    if (!string.IsNullOrWhiteSpace(elementId))
                    {
                        var node = documentPart.FindNode(elementId) as TextNode;
                        if (node != null)
                        {
                            pumUrl = node.Text;
                        }
                    }
                }
                else
                {
                    Trace.TraceWarning("ARTSModule: Missing pum uri");
                    return false;
                }


                // Arguments are formatted without command-line escaping and must contain exactly
                // one '=' with non-blank text on both sides. "id=42" becomes field id with value
                // 42, while "a=b=c" and "a=" are dropped. Quotes added by quotes="true" stay
                // inside the value.
                var pumArguments = artsCommand.XPathSelectElements(".//Argument")
                    .Aggregate(new NameValueCollection(), (current, newParam) =>
                    {
                        var formattedArg = GetArgument(newParam, documentPart, file);
                        if (string.IsNullOrWhiteSpace(formattedArg) || !formattedArg.Contains("="))
                        {
                            return current;
                        }

                        var split = formattedArg.Split('=');
                        if (split.Length != 2 || split.Any(string.IsNullOrWhiteSpace))
                        {
                            return current;
                        }

                        current.Add(split[0], split[1]);
                        return current;
                    });
                try
                {
                    using (var client = new WebClient())
                    {
                        Trace.TraceInformation("ARTSModule: Calling PUM: {0}", pumUrl);

                        // UploadValues sends the collection form-encoded. An HTTP error status
                        // raises a WebException that the catch below turns into false, and the
                        // response body is only logged.
                        var response = client.UploadValues(pumUrl, "POST", pumArguments);
                        var responseInString = Encoding.UTF8.GetString(response);
                        Trace.WriteLine("ARTSModule: PUM result: "+responseInString);
                    }

                    return true;
                }
                catch (Exception e)
                {
                    Trace.TraceError("ARTSModule: Error calling PUM: {0}", e);
                    return false;
                }
            }

            /// <summary>
            /// Formats an argument for a form field, so document values are not quoted
            /// automatically and command-line escaping is skipped.
            /// </summary>
            private static string GetArgument(XElement argument, JalneTroDocumentPart documentPart, string filename = null)
            {
                return FormatArgument(argument, documentPart, filename, false);
            }

            /// <summary>
            /// Escapes a value to be wrapped in double quotes under the Windows command-line
            /// parsing rules. A run of backslashes before a quote is doubled plus one, so a\"b
            /// becomes a\\\"b. Trailing backslashes are doubled because the closing quote follows
            /// them, so C:\dir\ becomes C:\dir\\. Backslashes elsewhere are copied unchanged.
            /// </summary>
            private static string EscapeQuotedArgument(string value)
            {
                var builder = new StringBuilder();
                var backslashes = 0;
                foreach (var c in value)
                {
                    if (c == '\\')
                    {
                        backslashes++;
                        continue;
                    }

                    builder.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                    builder.Append(c);
                    backslashes = 0;
                }

                builder.Append('\\', backslashes * 2);
                return builder.ToString();
            }

            /// <summary>
            /// Builds "name value", or "name" + connector + "value" when a connector is set. The
            /// value is the element's text, or else the text of the document TextNode named by
            /// elementId. With name="/title", connector=":" and a document value My "Doc",
            /// command-line mode yields /title:"My \"Doc\"".
            /// </summary>
            private static string FormatArgument(XElement argument, JalneTroDocumentPart documentPart, string filename, bool commandLine)
            {
                var name = (string)argument.Attribute("name");
                var connector = (string)argument.Attribute("connector");
                
                var nameInQuotes = false;
                if (argument.Attribute("quotes") != null)
                {
                    // An unparseable quotes attribute leaves nameInQuotes false.
                    bool.TryParse(argument.Attribute("quotes").Value, out nameInQuotes);
                }

                var value = argument.Value;
                var fromDocument = false;
                if (string.IsNullOrWhiteSpace(value))
                {
                    var elementId = (string)argument.Attribute("elementId");
                    if (!string.IsNullOrWhiteSpace(elementId))
                    {
                        var node = documentPart.FindNode(elementId) as TextNode;
                        if (node != null)
                        {
                            value = node.Text;
                            fromDocument = true;
                        }
                    }
                }

                // On the command line, values taken from the document are always quoted because
                // their content is not known in advance; configured text is quoted only when
                // quotes="true".
                var quoted = nameInQuotes || (commandLine && fromDocument);

                var currentString = "";
                if (!string.IsNullOrWhiteSpace(name))
                {
                    currentString += name.Trim();
                }

                if (!string.IsNullOrWhiteSpace(value))
                {
                    if (quoted)
                    {
                        // Form fields get a simple backslash before each quote, while the command
                        // line needs the full backslash-aware escaping.
                        value = commandLine ? EscapeQuotedArgument(value) : value.Replace("\"", "\\\"");
                    }

                    currentString += string.IsNullOrEmpty(connector)
                        ? " " + (quoted ? "\"" : "") + value + (quoted ? "\"" : "")
                        : connector + (quoted ? "\"" : "") + value + (quoted ? "\"" : "");
                }
                else if (!string.IsNullOrWhiteSpace(connector))
                {
                    // Without a value the connector is still appended, so name="--flag" with
                    // connector "=" gives "--flag=".
                    currentString += connector;
                }

                // {file} is substituted after quoting, so a path placed inside a quoted value is
                // not escaped.
                if (currentString.Contains("{file}") && !string.IsNullOrWhiteSpace(filename))
                {
                    currentString = currentString.Replace("{file}", filename);
                }

                // Only the first {date...} token is handled. "{date}" is replaced everywhere by
                // the short date. In "{date:yyyyMMdd}", the character after "date" is skipped and
                // the text up to '}' is used as the format string: start s, '}' at s+14, format
                // length 14-6=8.
                var indexOfDateStart = currentString.IndexOf("{date", StringComparison.OrdinalIgnoreCase);
                if (indexOfDateStart < 0)
                {
                    return currentString;
                }

                var indexOfDateEnd = currentString.IndexOf("}", indexOfDateStart, StringComparison.OrdinalIgnoreCase);
                // A token with an empty format such as "{date:}", or one with no closing brace
                // (IndexOf returns -1), matches neither branch and is left as written.
                if (indexOfDateEnd == indexOfDateStart + 5)
                {
                    currentString = currentString.Replace("{date}", DateTime.Now.ToShortDateString());
                }
                else if (indexOfDateEnd > indexOfDateStart + 6)
                {
                    var format = currentString.Substring(indexOfDateStart + 6, indexOfDateEnd - indexOfDateStart - 6);
                    currentString = currentString.Substring(0, indexOfDateStart) + DateTime.Now.ToString(format) +
                                    currentString.Substring(indexOfDateEnd + 1, currentString.Length - indexOfDateEnd - 1);
                }

                return currentString;
            }
            #endregion
        #endregion
    }
}
