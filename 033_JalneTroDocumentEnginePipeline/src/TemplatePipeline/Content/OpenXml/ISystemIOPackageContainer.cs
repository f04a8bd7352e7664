using System.IO.Packaging;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    /// <summary>
    /// Exposes the underlying System.IO.Packaging package for direct part access outside the
    /// OpenXml SDK.
    /// </summary>
    public interface ISystemIOPackageContainer
    {
        /// <summary>
        /// Gets the package.
        /// </summary>
        /// <value>
        /// The package.
        /// </value>
        Package Package { get; }
    }
}
