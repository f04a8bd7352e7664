/*
 * Starts an external program named by the command's Name parameter, looking up its executable path
 * in an XML setting that the repository proxy caches under InvokeProcessConfig.GlobalSettingsKey.
 * The result starts as OK, and every problem handled here is added to it as a warning: an obsolete
 * Path parameter, a missing name or setting, a missing file, or any exception. Environment
 * variables in the configured path are expanded, and the optional Arguments parameter is passed to
 * the started process.
 */
using JalneTro.Shared.Connect;
using JalneTro.Shared.NetStandard.Infrastructure;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using JalneTro.Core.Repository;
using JalneTro.Shared.Helper;

namespace JalneTro.Core.Connect.Commands
{
    public class InvokeProcess : IConnectCommand
    {
        public string Name => "InvokeProcess";

        public IList<SettingValue> Parameters { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            ExecutionResult result = ExecutionResult.OK();
            var name = this.Parameters.SingleOrDefault(x => x.Key == "Name");
            var path = this.Parameters.SingleOrDefault(x => x.Key == "Path");
            var arguments = this.Parameters.SingleOrDefault(x => x.Key == "Arguments");

            // A Path parameter only produces a warning; it is never used to start anything.
            if (path != null)
            {
                result.AddWarning("InvokeProcess.Execute", "InvokeProcess: Path is not supported anymore - you need to configure the process in the datasource.");
            }

            try
            {
                // This only adds a warning; the lookup below still runs.
                if (name == null || string.IsNullOrEmpty(name.Value))
                {
                    result.AddWarning("InvokeProcess.Execute",
                        "InvokeProcess command failed: name invalid or empt");
                }

                var config = ServiceLocator.Current.GetInstance<IRepositoryProxy>()
                    .CacheGet<string>(InvokeProcessConfig.GlobalSettingsKey); 
                if (!string.IsNullOrEmpty(config))
                {
                    
                    var scanResult =
                        InvokeProcessConfig.TryGetExecutablePath(name.Value, config, out var executablePath);

                    // The scan's outcome is folded into result, and its boolean decides whether a
                    // process is started.
                    if (result.MergeAndReturnValue(scanResult, ""))
                    {
                        Trace.TraceInformation("InvokeProcess: Found process " + name.Value + " with executablePath '" + executablePath + "'");
                        // For example, "%SystemRoot%\tool.exe" becomes the full Windows path. A
                        // bare name such as "tool.exe" is not rooted, so the existence check is
                        // skipped and resolving it is left to Process.Start.
                        var startFile = Environment.ExpandEnvironmentVariables(executablePath);
                        if (System.IO.Path.IsPathRooted(startFile))
                        {
                            // A missing file only adds a warning; the start is still attempted,
                            // and any exception it throws is caught below.
                            if (!System.IO.File.Exists(startFile))
                            { 
                                result.AddWarning("InvokeProcess.Execute",
                                    "InvokeProcess Command failed: File not exists:" + startFile);
                            }
                        }

                        if (arguments == null || string.IsNullOrEmpty(arguments.Value))
                        {
                            Process.Start(startFile);
                        }
                        else
                        {
                            Process.Start(startFile, arguments.Value);
                        }
                    }
                    else
                    {
                        // TryGetExecutablePath compares names with ordinal equality, so "Tool"
                        // does not match name="tool".
                        Trace.TraceInformation("InvokeProcess: Couldn't found process " + name.Value + " in config. Make sure it is configured correctly. Be aware: The name is case-sensitive!");
                    }
                }
                else
                {
                    result.AddWarning("InvokeProcess.Execute",
                        "InvokeProcess command failed: settings not found");
                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup or from starting the process becomes a warning
                // instead of propagating.
                result.AddWarning("InvokeProcess.Execute",
                    $"Exception {e}", exception: e);
            }

            return result;
        }
    }
}
