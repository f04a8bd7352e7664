using JalneTro.Shared.Document;
using System.Collections.Generic;
using System.Xml.Linq;

namespace JalneTro.Server.DocumentParameter.DataSourceComponents.DataSources
{
    /// <summary>
    /// Interface for data sources
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// Gets the selectors that match at least one of the passed load behaviors .
        /// </summary>     
        IEnumerable<Selector> GetSelectorsByLoadBehavior(List<LoadBehavior> behavior);
        /// <summary>
        /// Executes the selector.
        /// </summary>
        CustomContentSection ExecuteSelector(Selector selector, CustomContentSection input, XElement viewDataNodes);
    }
}

namespace JalneTro.Server.DocumentParameter.DataSourceComponents
{
    /// <summary>
    /// Defines when to load data by configuring it for a selector
    /// </summary>
    public enum LoadBehavior
    {
        /// <summary>
        /// Data is loaded once. The main application is not recalculated when the data selection changes. 
        /// </summary>
        OnlyOnce,
        /// <summary>
        /// The data is recalculated each time the selection is changed.
        /// </summary>
        Always,
        /// <summary>
        /// The data is only recalculated when triggered by calling the function CheckQuery(...).
        /// </summary>
        OnDemand
    }
}
