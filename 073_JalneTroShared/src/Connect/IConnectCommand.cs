/*
 * Contracts for named connect commands that run against a ConnectCommandContext with SettingValue
 * parameters. The batch variant takes an array of contexts and returns a result typed on
 * ConnectCommandContext.
 */
extern alias sharednetstandard;
using System.Collections.Generic;
using sharednetstandard::JalneTro.Shared.NetStandard.Infrastructure;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Connect
{
    public interface IConnectBatchCommand : IConnectCommand
    {
        ExecutionResult<ConnectCommandContext> Execute(ConnectCommandContext[] context);

    }

    public interface IConnectCommand
    {
        string Name { get; }
        IList<SettingValue> Parameters { get; set; }

        ExecutionResult Execute(ConnectCommandContext context);
    }
}
