/*
 * Connect command that, for Word senders only, runs the current template bytes through
 * WordBinder.BindToBindingMarkup and, when the combined result is OK, writes the bound bytes back
 * into the context and sets BindingIsDone. Other senders get a warning and their data is left as
 * it was.
 */
using DocumentFormat.OpenXml.Packaging;

using JetBrains.Annotations;

namespace JalneTro.DocumentEngine.Connect
{
    using System.Collections.Generic;

    using JalneTro.DocumentEngine.Documents.Word;
    using JalneTro.DocumentEngine.Helpers;
    using JalneTro.Shared.Connect;
    using JalneTro.Shared.Document;
    using JalneTro.Shared.NetStandard.Infrastructure;

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [PublicAPI]
    public class BindCustomXML : IConnectCommand
    {
        public string Name => "BindCustomXML";

        public IList<SettingValue> Parameters { get; set; }

        public ExecutionResult Execute(ConnectCommandContext context)
        {
            var overallResult = ExecutionResult.OK();
            if (context.Sender == SenderType.Word)
            {
                var current = context.Data.GetCurrentTemplateData<byte[]>();
                var bind = new WordBinder();
                current = overallResult.MergeAndReturnValue(bind.BindToBindingMarkup(current));
                // The stored data and BindingIsDone change only on an OK result, so a failed bind
                // leaves the earlier bytes in place for later commands.
                if (overallResult.GetResultType(true) == ExecutionResultType.OK)
                {
                    context.Data.SetCurrentTemplateData(current);
                    context.BindingIsDone = true;
                }
            }
            else
            {
                overallResult.AddWarning("BindCustomXml", "BindCustomXML only supports Word Documents.");
            }

            return overallResult;
        }
    }
}
