/*
 * Hands the context's file to a started process with the "Print" verb and always returns OK.
 */
using JalneTro.Shared.Connect;
using JalneTro.Shared.NetStandard.Infrastructure;
using System.Collections.Generic;
using System.Diagnostics;

namespace JalneTro.Core.Connect.Commands
{
    public class Print : IConnectCommand
    {
        public string Name => "Print";

        public IList<SettingValue> Parameters { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            var filePath = context.FullPath;

            // An empty path skips the print request and still reports OK.
            if (filePath != string.Empty)
            {
                var processInfo = new ProcessStartInfo(filePath) { Verb = "Print" };
                Process.Start(processInfo);
            }

            return ExecutionResult.OK();
        }
    }
}
