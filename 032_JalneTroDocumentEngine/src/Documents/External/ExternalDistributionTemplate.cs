/*
 * Defines a MEF-exported template kind run by the external application that is kept out of
 * everyday use. It cannot be tested, opened in design mode or picked by users, it skips legacy
 * steps, and it has no icon. Combining content with it always throws NotSupportedException, with a
 * message that includes the template's name.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using JalneTro.DocumentEngine.Helper;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using TemplatePipeline = JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.External
{
    [Export(typeof (IMetaTemplate))]
    public class ExternalDistributionTemplate : BaseMetaTemplate, Pipeline.TemplatePipeline.IMetaTemplate
    {
        /// <summary>
        /// A package that is not ready for post processing.
        /// </summary>
        public new static readonly Guid ID = new Guid("2823F831-D57B-4271-87B7-E1AC0B80026C");

        public override Guid Id => ID;

        #region MetaTemplate

        public override string Name => Resource.ExternalDistributionTemplateTitle;

        public override IApplication Application => ExternalApplication.Application;

        public override bool CanBeTested => false;

        public override bool CanBeOpenedInDesignMode => false;

        public override bool RunsThroughLegacySteps => false;

        #endregion

        #region Image
        public override Bitmap GetIcon(int dimension)
        {
            return null;
        }
        #endregion

        #region ContentTemplate

        public override void Combine(TemplatePipeline.CreationContext context, TemplatePipeline.ContentContainer content, TemplatePipeline.ContentContainer mergeSource)
        {
            throw new NotSupportedException(String.Concat("Templates of ", Name, " do not support merging."));
        }

        #endregion

        #region Extension

        /// <summary>
        /// To signal that word is template is not used for creating test documents.
        /// </summary>
        public override bool CanBeUsedByUser { get { return false; } }

        #endregion

        #region Serialization

        /// <summary>
        /// ExternalTemplate uses the same content type string, so the two kinds cannot be told
        /// apart by it.
        /// </summary>
        public override string ContentType => "Unspecific Template";

        #endregion

        #region ICacheableTemplate

        /// <summary>
        /// This explicit interface member gives the pipeline the Guid as a string.
        /// </summary>
        string Pipeline.TemplatePipeline.IMetaTemplate.Id => Id.ToString();

        #endregion
    }
}
