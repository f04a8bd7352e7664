/*
 * Maps execution outcomes onto connect result codes and merges two outcomes into one.
 * ToConnectResult translates each outcome to its counterpart, and Combine folds two outcomes by a
 * fixed precedence of Unknown, then Cancelled, then Error, then OK.
 */
extern alias sharednetstandard;
using sharednetstandard::JalneTro.Shared.NetStandard.Infrastructure;

namespace JalneTro.Shared.Connect
{
    public static class ExecutionResultTypeEx
    {
        public static JalneTroConnectResult.ResultType ToConnectResult(this ExecutionResultType executionResultType)
        {
            switch (executionResultType)
            {
                case ExecutionResultType.OK:
                    return JalneTroConnectResult.ResultType.Success;
                case ExecutionResultType.Cancelled:
                    return JalneTroConnectResult.ResultType.Cancel;
                case ExecutionResultType.Error:
                    return JalneTroConnectResult.ResultType.Error;
                // Unknown and any value not named above come out as Unknown.
                default:
                    return JalneTroConnectResult.ResultType.Unknown;
            }
        }

        /// <summary>
        /// Equal inputs come back unchanged. Otherwise the first matching rule wins, so
        /// Combine(Error, Cancelled) gives Cancelled and Combine(OK, Error) gives Error. Every
        /// check tests both arguments, so swapping them gives the same result.
        /// </summary>
        public static ExecutionResultType Combine(
            this ExecutionResultType executionResultType, ExecutionResultType toCombine)
        {
            if (executionResultType == toCombine)
                return executionResultType;

            if ((executionResultType == ExecutionResultType.Unknown) || (toCombine == ExecutionResultType.Unknown))
                return ExecutionResultType.Unknown;
            if ((executionResultType == ExecutionResultType.Cancelled) || (toCombine == ExecutionResultType.Cancelled))
                return ExecutionResultType.Cancelled;
            if ((executionResultType == ExecutionResultType.Error) || (toCombine == ExecutionResultType.Error))
                return ExecutionResultType.Error;
            // Reached only when the two values differ and neither is Unknown, Cancelled or Error.
            return ExecutionResultType.OK;
        }
    }
}
