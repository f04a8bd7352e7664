using System;
using System.Collections.Generic;
using JalneTro.AddIn.Shared.RibbonFactory;
using JalneTro.AddIn.Shared.Word;
using JalneTro.Core.Print;

namespace JalneTro.AddIn.Word
{
    public partial class DefaultDocumentAction : DocumentWrapper, IRibbonViewModel, IRegisterRibbonViewModel
    {
        /// <summary>
        /// Raised on the UI thread once the document has taken over changed letter data.
        /// </summary>
        public event EventHandler<DocumentEventArgs> AfterDocumentPartChanged;

        private NetOffice.WordApi.Application ThisApplication => JalneTroWordAddIn.Singleton.WordApplication;

        private void ClearUndoRedo()
        {
            Document.WordDocument.UndoClear();
        }

        /// <summary>
        /// Switches the toolbox shapes (logo, draft, fax stamper, vector signature, campaign) as
        /// the document's print definition sets them; returns how many switches it set.
        /// </summary>
        private int ApplyPrintOption()
        {
            var printDefinition = Document.GetJalneTroCustomXmlPart<JalneTroPrintDefinitionPart>()?.PrintDefinition;
            if (printDefinition == null)
            {
                return 0;
            }

            var shapeStates = new Dictionary<string, bool>();
            var options = new Dictionary<string, bool?>
            {
                ["###Logo###"] = printDefinition.Logo,
                ["###DraftMode###"] = printDefinition.Draft,
                ["###FaxStamper###"] = printDefinition.Fax,
                ["###VectorSignature###"] = printDefinition.VectorSignature,
                ["###Campaign###"] = printDefinition.Campaign
            };
            foreach (var option in options)
            {
                if (option.Value.HasValue)
                {
                    shapeStates[option.Key] = option.Value.Value;
                }
            }

            shapeStateHolder.OverrideShapeState(shapeStates);
            return shapeStates.Count;
        }
    }
}
