// Stand-in for Prism 4 with its MEF extensions (Microsoft.Practices.Prism.MefExtensions), which no registry serves:
// ViewExportAttribute and its metadata view. They stand in Microsoft.Practices.Prism.Regions, the namespace that
// every user of them (019's ribbon tabs, 030's AutoPopulateExportedViewsBehavior) imports.
using System;
using System.ComponentModel.Composition;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Exports a view under the contract <see cref="object"/>, with the region it belongs in as metadata.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ViewExportAttribute : ExportAttribute, IViewRegionRegistration
    {
        public ViewExportAttribute()
            : base(typeof(object))
        {
        }

        public string RegionName { get; set; }
    }

    /// <summary>
    /// The metadata of a view exported with <see cref="ViewExportAttribute"/>.
    /// </summary>
    public interface IViewRegionRegistration
    {
        string RegionName { get; }
    }
}
