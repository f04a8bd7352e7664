/*
 * Composite command that runs its child commands in order against the same context, but only when
 * the predicate accepts that context. Later children therefore see changes made by earlier ones.
 * The children's results are added into a single result, which stays plain OK when the predicate
 * rejects the context.
 */
namespace JalneTro.DocumentEngine.Connect
{
    using System;
    using System.Collections.Generic;

    using JetBrains.Annotations;

    using JalneTro.Shared.Connect;
    using JalneTro.Shared.NetStandard.Infrastructure;

    public class FilterConnectCommand : IConnectCommand
    {
        private readonly Predicate<ConnectCommandContext> _predicate;

        public FilterConnectCommand(string name, [NotNull] Predicate<ConnectCommandContext> predicate)
        {
            this._predicate = predicate;
            this.Name = name;
        }

        public string Name { get; }

        public IList<SettingValue> Parameters { get; set; }

        /// <summary>
        /// Must be set before Execute whenever the predicate can accept a context; it is enumerated
        /// without a null check.
        /// </summary>
        public ICollection<IConnectCommand> Commands { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            var overallResult = ExecutionResult.OK();
            if (this._predicate(context))
            {
                foreach (var command in this.Commands)
                {
                    overallResult += command.Execute(context);
                }
            }

            return overallResult;
        }
    }
}
