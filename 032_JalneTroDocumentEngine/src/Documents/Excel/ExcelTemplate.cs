/*
 * Describes the Excel template type for the template pipeline and is exported through MEF as an
 * IMetaTemplate. It supplies a fixed Guid, its resource title, Excel as application and an empty
 * workbook from resources. It reports no icon and refuses subtemplate merging by throwing
 * NotSupportedException.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using JalneTro.DocumentEngine.Helper;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.Excel
{
    //Used for MEF
    [Export(typeof (IMetaTemplate))]
    public class ExcelTemplate : BaseMetaTemplate, Pipeline.TemplatePipeline.IMetaTemplate
    {
        public new static readonly Guid ID = new Guid("E31CA353-2AB1-4408-921B-A70AE2F57AD1");

        public override Guid Id => ID;

        #region MetaTemplate

        public override string Name => Resource.ExcelTemplateTitle;

        public override IApplication Application => MicrosoftExcel.Application;
        #endregion

        public override byte[] GetEmptyTemplate() => Resource.Exceltemplate;

        #region ContentTemplate

        public override string ContentType => "Excel Template";

        /// <summary>
        /// The pipeline interface takes the id as a string, produced from the same Guid.
        /// </summary>
        string Pipeline.TemplatePipeline.IMetaTemplate.Id => Id.ToString();

        public override Bitmap GetIcon(int dimension)
        {
            return null;
        }

        public override void MergeSubTemplate(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer target, System.Collections.Generic.List<(string, int, TemplatePipeline.ContentContainer)> subContents)
        {
            // Every call throws, so no Excel template can take part in subtemplate merging.
            throw new NotSupportedException("Excel cannot merge subdocuments");
        }

        #endregion
    }
}
