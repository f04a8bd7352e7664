using JalneTro.DocumentEngine.Pipeline.TemplatePipeline;
using JalneTro.Shared.Document;
using System;
using System.ComponentModel.Composition;
using System.Drawing;

namespace JalneTro.DocumentEngine.Documents
{
    /// <summary>
    /// Null implementation of a meta template for templates of unknown type.
    /// </summary>
    [Export(typeof(IMetaTemplate))]
    public class NullMetaTemplate : BaseMetaTemplate
    {
        /// <summary>The identifier (static)</summary>
        public static readonly Guid ID = new Guid("0D28B5F9-F03D-41FE-8797-3B4FD6616C10");

        /// <summary>Gets the identifier (instance).</summary>
        public override Guid Id => ID;

        /// <summary>Gets the name.</summary>
        public override string Name => string.Empty;

        /// <summary>Gets the application.</summary>
        public override IApplication Application => UnknownApplication.Application;

        /// <summary>Gets the icon by dimension.</summary>
        /// <param name="dimension">The dimension.</param>
        /// <returns></returns>
        public override Bitmap GetIcon(int dimension)
        {
            // Every size returns null, so callers must handle a missing icon.
            switch (dimension)
            {
                case 16: return null;
                case 32: return null;
                default: return null;
            }
        }

        /// <summary>Gets a value indicating whether [can be used by user].</summary>
        public override bool CanBeUsedByUser => false;

        /// <summary>Gets the ContentType</summary>
        public override string ContentType => "Unspecific Template";
    }
}
