/*
 * Registers through MEF a meta template for Word labels, built from the shared empty Word template
 * and inheriting both the layout and the style template.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;

namespace JalneTro.DocumentEngine.Documents.Word
{
    [Export(typeof(IMetaTemplate))]
    public class WordLabelTemplate : BaseMetaTemplate
    {
        public static readonly Guid ID = new Guid("90B5AA90-DADD-47C1-8D1A-A49016C2BCB3");

        public override Guid Id => ID;

        public override string Name => Resource.WordLabelTemplateTitle;

        public override IApplication Application => MicrosoftWord.Application;

        public override byte[] GetEmptyTemplate()
        {
            return Resource.WordTemplate;
        }

        public override string ContentType => "Word Template";

        public override List<IMetaTemplate> QueryInheritedMetaTemplates()
        {
            // The inherited list puts the layout template before the style template.
            return new List<IMetaTemplate> { new WordLayoutTemplate(), new WordStyleTemplate() };
        }

        public override Bitmap GetIcon(int dimension)
        {
            // Sizes 16 and 32 have dedicated label icons; every other size, including 64, gets the
            // largest one.
            switch (dimension)
            {
                case 16:
                    return Resource.LabelTemplateMarker16;
                case 32:
                    return Resource.LabelTemplateMarker32;
                case 64:
                default:
                    return Resource.LabelTemplateMarker64;
            }
        }
    }
}
