/*
 * Defines the MEF-exported generic template kind handled by the external application, with its own
 * fixed Guid and resource title. It reports that it does not understand custom XML, cannot be
 * opened in design mode, skips legacy steps and has no icon; everything else comes from
 * BaseMetaTemplate.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using JalneTro.DocumentEngine.Helper;
using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;

namespace JalneTro.DocumentEngine.Documents.External
{
    [Export(typeof(IMetaTemplate))]
    public class ExternalTemplate : BaseMetaTemplate
    {
        public new static readonly Guid ID = new Guid("89ca2fd1-dbeb-4cd0-aff0-f93affb94bb0");

        public override Guid Id => ID;

        #region MetaTemplate

        public override string Name => Resource.ExternalTemplateTitle;

        public override IApplication Application => ExternalApplication.Application;

        public override bool UnderstandsCustomXml => false;

        public override bool CanBeOpenedInDesignMode => false;

        public override bool RunsThroughLegacySteps => false;

        #endregion

        #region Image
        public override Bitmap GetIcon(int dimension)
        {
            return null;
        }
        #endregion

        #region Serialization

        public override string ContentType => "Unspecific Template";

        #endregion
    }
}
