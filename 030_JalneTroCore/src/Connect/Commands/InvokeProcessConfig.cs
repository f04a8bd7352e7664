/*
 * Looks up a process name in an XML setting and returns that element's executablePath attribute
 * through the out parameter. The boolean inside the OK result says whether a path was found. A
 * blank setting, a missing attribute or unparsable XML each add a warning, while an unknown name
 * returns false with no warning.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using JalneTro.Shared.Connect;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Core.Connect.Commands
{
    public class InvokeProcessConfig
    {
        public const string GlobalSettingsKey = "ConnectCommandInvokeProcess";
        public static ExecutionResult<bool> TryGetExecutablePath(string processName, string config, out string path)
        {
            // Assigned first so that the out parameter holds an empty string on every non-matching
            // path.
            path = string.Empty;
            if (string.IsNullOrWhiteSpace(config))
            {
                return ExecutionResult.OK(false)
                        .AddWarning("InvokeProcess.TryGetExecutablePath",
                            "Attribute executable path is missing");
            }

            try
            {
                var xml = XElement.Parse(config);
                // DescendantsAndSelf lets the root itself be a Process element. When several
                // elements share a name, the first in document order wins, and matching is
                // case-sensitive.
                var elem = xml.DescendantsAndSelf("Process")
                    .FirstOrDefault(x => (string)x.Attribute("name") == processName);
                if (elem != null)
                {
                    if (elem.Attribute("executablePath") == null)
                    {
                        return ExecutionResult.OK(false)
                        .AddWarning("InvokeProcess.TryGetExecutablePath",
                            "Attribute executable path is missing");
                    }
                    path = elem.Attribute("executablePath")?.Value;
                    return ExecutionResult.OK(true);
                }
                
            }
            catch (Exception e)
            {
                return ExecutionResult.OK(false)
                    .AddWarning("InvokeProcess.TryGetExecutablePath",
                        "InvokeProcess XML validation failed with: " + e.ToMessageStack(),
                        exception: e);
            }


            return ExecutionResult.OK(false);
        }
    }
}
