/*
 * Does no document work: it only sets the flag that asks for a connector result to be created, and
 * it always returns OK.
 */
using JalneTro.Shared.Connect;
using JalneTro.Shared.NetStandard.Infrastructure;
using System.Collections.Generic;

namespace JalneTro.DocumentEngine.Connect
{
	public class CreateConnectorResult : IConnectCommand
	{
		public string Name => "CreateConnectorResult";
		public IList<SettingValue> Parameters { get; set; }

		public ExecutionResult Execute(ConnectCommandContext context)
		{
			context.CreateConnectorResult = true;
			return ExecutionResult.OK();
		}
	}
}
