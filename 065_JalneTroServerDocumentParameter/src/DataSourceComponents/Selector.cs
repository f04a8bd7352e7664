using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Server.DocumentParameter.DataSourceComponents
{
    /// <summary>
    /// A SQL Query selector element that describes how to get data and map data
    /// </summary>
    public class Selector
    {
        /// <summary>
        /// Stored as a string and only parsed into the LoadBehavior enum when selectors are
        /// filtered, so an unknown value throws there, not when the XML is read.
        /// </summary>
        [XmlAttribute("LoadBehavior")]
        public string LoadBehaviour
        {
            get
            {
                return loadbehavior;
            }
            set
            {
                loadbehavior = value;
            }
        }

        /// <summary>
        /// A selector without the attribute defaults to OnDemand, which the current load behaviour
        /// never includes.
        /// </summary>
        private string loadbehavior = LoadBehavior.OnDemand.ToString();

        [XmlElement(ElementName = "Query")]
        public string Query { get; set; }

        /// <summary>
        /// Gets or sets the results.
        /// </summary>
        [XmlElement("Result")]
        public Result Result { get; set; }
    }

    /// <summary>
    /// Describes where query columns go: SingleMap sends named columns to fields, and CollectionMap
    /// sends whole rows to a collection by id.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// Gets or sets the single map.
        /// </summary>
        [XmlArray("SingleMap")]
        public List<KeyValuePair<string, string>> SingleMap { get; set; }

        /// <summary>
        /// Gets or sets the collection map.
        /// </summary>
        [XmlElement(typeof(CollectionMap), ElementName = "CollectionMap")]
        public CollectionMap CollectionMap { get; set; }

        /// <summary>
        /// Struct in: JalneTro.Server.DocumentParameter.DataSourceComponents.Result$KeyValuePair
        /// </summary>
        /// <typeparam name="TK"></typeparam>
        /// <typeparam name="TV"></typeparam>
        [Serializable]
#pragma warning disable CC0091 // Use static method
        [XmlType(TypeName = "Map")]
#pragma warning restore CC0091 // Use static method
        public struct KeyValuePair<TK, TV>
        {
            /// <summary>
            /// Gets or sets the source.
            /// </summary>
            [XmlAttribute("Source")]
            public TK Source { get; set; }

            /// <summary>
            /// Gets or sets the target.
            /// </summary>
            [XmlAttribute("Target")]
            public TV Target { get; set; }

        }
    }

}
