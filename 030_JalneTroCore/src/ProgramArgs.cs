using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace JalneTro.Core
{
    /// <summary>
    /// The command line of the client. Switches start with '/' or '-' and are not case sensitive;
    /// a value follows as the next argument or directly (/DLCID:1031, /DLCID=1031,
    /// /ActivateAddIn"JalneTro.Word.Addin"). The client is also started through its protocol:
    /// "jalnetro:hidden&amp;silent" or "jalnetro:new=&lt;id&gt;&amp;dlcid=1031", which sets the same
    /// switches. Unknown arguments are ignored, so a foreign URI (an OIDC redirect) still reaches
    /// the running instance.
    /// </summary>
    public class ProgramArgs
    {
        private const string ProtocolScheme = "jalnetro:";

        /// <summary>
        /// Switch name, whether it takes a value, and what it sets.
        /// </summary>
        private static readonly Dictionary<string, (bool TakesValue, Action<ProgramArgs, string> Apply, string Help)> s_switches =
            new Dictionary<string, (bool, Action<ProgramArgs, string>, string)>(StringComparer.OrdinalIgnoreCase)
            {
                ["Help"] = (false, (a, v) => a.Help = true, "Shows this help."),
                ["?"] = (false, (a, v) => a.Help = true, "Shows this help."),
                ["ForceRestart"] = (true, (a, v) => a.ForceRestart = int.Parse(v, CultureInfo.InvariantCulture), "<pid> Waits for the earlier instance to end, else ends it."),
                ["Shutdown"] = (false, (a, v) => a.Shutdown = true, "Ends the running instance after the other commands."),
                ["DatasourceId"] = (true, (a, v) => a.DatasourceId = Guid.Parse(v), "<id> Connects to this data source."),
                ["ActivateAddIn"] = (true, (a, v) => a.ActivateAddIn = v, "<progid> Activates the Office add-in."),
                ["New"] = (true, (a, v) => a.New = Guid.Parse(v), "<template id> Creates a document from the template."),
                ["DLCID"] = (true, (a, v) => a.DLCID = int.Parse(v, CultureInfo.InvariantCulture), "<lcid> Language of the new document."),
                ["ProfileId"] = (true, (a, v) => a.ProfileId = Guid.Parse(v), "<id> Profile of the new document."),
                ["OutputUrl"] = (true, (a, v) => a.OutputUrl = v, "<url> Where the document is saved."),
                ["Connector"] = (true, (a, v) => a.Connector = v, "<file or url> Runs the Connect file."),
                ["KeepConnector"] = (false, (a, v) => a.KeepConnector = true, "Keeps the Connect file after it ran."),
                ["ValidateConnector"] = (false, (a, v) => a.ValidateConnector = true, "Validates the Connect file against its schema."),
                ["InterfaceType"] = (true, (a, v) => a.InterfaceType = v, "<type> Interface of the Connect file."),
                ["InterfaceVersion"] = (true, (a, v) => a.InterfaceVersion = v, "<version> Interface version of the Connect file."),
                ["CreateConnectorResult"] = (false, (a, v) => a.CreateConnectorResult = true, "Writes a result file for the Connect file."),
                ["CreateConnectorResultOnError"] = (false, (a, v) => a.CreateConnectorResultOnError = true, "Writes a result file when the Connect file fails."),
                ["SilentConnectorError"] = (false, (a, v) => a.SilentConnectorError = true, "Shows no message when the Connect file fails."),
                ["Hidden"] = (false, (a, v) => a.Hidden = true, "Starts without window."),
                ["Silent"] = (false, (a, v) => a.Silent = true, "Starts without splash screen."),
                ["Clean"] = (false, (a, v) => a.Clean = true, "Removes local data and ends."),
                ["Uri"] = (true, (a, v) => a.ApplyProtocol(v.StartsWith(ProtocolScheme, StringComparison.OrdinalIgnoreCase) ? v.Substring(ProtocolScheme.Length) : v), "<jalnetro:...> The protocol form (as the client service starts a new instance)."),
            };

        public bool Help { get; private set; }

        /// <summary>
        /// Process id of the instance this one replaces.
        /// </summary>
        public int? ForceRestart { get; private set; }

        public bool Shutdown { get; private set; }

        public Guid? DatasourceId { get; private set; }

        /// <summary>
        /// ProgId of the add-in to activate (AddInHelper starts the client elevated for it).
        /// </summary>
        public string ActivateAddIn { get; private set; }

        /// <summary>
        /// Template to create a document from.
        /// </summary>
        public Guid? New { get; private set; }

        /// <summary>
        /// Document language; 0 when not given.
        /// </summary>
        public int DLCID { get; private set; }

        public Guid? ProfileId { get; private set; }

        public string OutputUrl { get; private set; }

        public string Connector { get; private set; }

        public bool KeepConnector { get; private set; }

        public bool ValidateConnector { get; private set; }

        public string InterfaceType { get; private set; }

        public string InterfaceVersion { get; private set; }

        public bool CreateConnectorResult { get; private set; }

        public bool CreateConnectorResultOnError { get; private set; }

        public bool SilentConnectorError { get; private set; }

        public bool Hidden { get; private set; }

        public bool Silent { get; private set; }

        public bool Clean { get; private set; }

        /// <summary>
        /// The arguments of the running process, without the program path.
        /// </summary>
        public static ProgramArgs Commands()
        {
            return Commands(Environment.GetCommandLineArgs().Skip(1));
        }

        /// <summary>
        /// A switch that needs a value and has none, or a value of the wrong form, throws a
        /// FormatException.
        /// </summary>
        public static ProgramArgs Commands(IEnumerable<string> args)
        {
            var result = new ProgramArgs();
            var list = (args ?? Enumerable.Empty<string>()).ToList();
            for (var i = 0; i < list.Count; i++)
            {
                var arg = list[i];
                if (arg.StartsWith(ProtocolScheme, StringComparison.OrdinalIgnoreCase))
                {
                    result.ApplyProtocol(arg.Substring(ProtocolScheme.Length));
                    continue;
                }

                if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
                {
                    Trace.TraceWarning("Ignored command line argument '{0}'", arg);
                    continue;
                }

                var (name, value) = SplitSwitch(arg.Substring(1));
                if (name == null)
                {
                    Trace.TraceWarning("Ignored command line argument '{0}'", arg);
                    continue;
                }

                if (s_switches[name].TakesValue && value == null)
                {
                    if (i + 1 >= list.Count)
                    {
                        throw new FormatException($"The argument '/{name}' needs a value.");
                    }
                    value = list[++i];
                }

                result.Apply(name, value);
            }

            return result;
        }

        public static string GetHelpText()
        {
            var text = new StringBuilder();
            text.AppendLine("JalneTro [switches] | JalneTro jalnetro:<switch>[=<value>][&<switch>[=<value>]...]");
            foreach (var entry in s_switches)
            {
                text.AppendLine($"  /{entry.Key,-30} {entry.Value.Help}");
            }
            return text.ToString();
        }

        /// <summary>
        /// Finds the known switch the argument starts with, the longest first (so
        /// "CreateConnectorResultOnError" is not taken for "CreateConnectorResult"); the rest after
        /// ':' or '=' or directly attached is the value.
        /// </summary>
        private static (string Name, string Value) SplitSwitch(string text)
        {
            foreach (var name in s_switches.Keys.OrderByDescending(k => k.Length))
            {
                if (!text.StartsWith(name, StringComparison.OrdinalIgnoreCase))
                    continue;

                var rest = text.Substring(name.Length);
                if (rest.Length == 0)
                    return (name, null);
                if (rest[0] == ':' || rest[0] == '=')
                    return (name, rest.Substring(1).Trim('"'));
                if (s_switches[name].TakesValue)
                    return (name, rest.Trim('"'));
            }

            return (null, null);
        }

        private void ApplyProtocol(string query)
        {
            foreach (var part in query.TrimStart('/').TrimEnd('/').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separator = part.IndexOf('=');
                var name = Uri.UnescapeDataString(separator < 0 ? part : part.Substring(0, separator));
                var value = separator < 0 ? null : Uri.UnescapeDataString(part.Substring(separator + 1));
                if (!s_switches.ContainsKey(name))
                {
                    Trace.TraceWarning("Ignored protocol argument '{0}'", part);
                    continue;
                }

                if (s_switches[name].TakesValue && value == null)
                {
                    throw new FormatException($"The protocol argument '{name}' needs a value.");
                }
                Apply(name, value);
            }
        }

        private void Apply(string name, string value)
        {
            s_switches[name].Apply(this, value);
        }
    }
}
