using System.Xml.Serialization;

namespace JalneTro.Server.DocumentParameter.DataSourceComponents
{
    /// <summary>
    /// Maps query results to a collection of the view
    /// </summary>
    public class CollectionMap
    {
        /// <summary>
        /// Gets or sets the id of the target collection.
        /// </summary>
        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }
    }
}
