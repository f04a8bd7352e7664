using System.Collections.Generic;
using System.Xml.Serialization;
using JalneTro.Server.DocumentParameter.DataSourceComponents.DataSources;
using JalneTro.Server.DocumentParameter.ViewComponents;
using JalneTro.Shared.Helper;

namespace JalneTro.Server.DocumentParameter.DataSourceComponents
{
	/// <summary>
	/// Configuration holder class for the parameter-document to describe the datasource resolvement of the document
	/// </summary>
	[XmlRoot("DataSources")]
	public class DatasourceConfig
	{
		/// <summary>
		/// Starts with an empty list, so a config with no SqlDataSource elements still gives a
		/// usable, empty collection.
		/// </summary>
		public DatasourceConfig()
		{
			DataSources = new List<BaseDataSource>();
		}

		/// <summary>
		/// Gets or sets the data sources.
		/// </summary>
		[XmlElement(typeof(SqlDataSource), ElementName = "SqlDataSource")]
		public List<BaseDataSource> DataSources { get; set; }

		/// <summary>
		/// Gets from config.
		/// </summary>
		/// <param name="xml">The XML.</param>
		/// <returns></returns>
		public static DatasourceConfig FromConfig(string xml)
		{
            // Parses the DataSources XML; only SqlDataSource elements are mapped into the list.
            return xml.DeserializeNotStrict<DatasourceConfig>();
		}
	}
}
