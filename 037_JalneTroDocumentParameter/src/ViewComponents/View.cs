/*
 * Describes one view: its id, label, rows of controls, buttons and the number of grid columns.
 */
using JalneTro.DocumentParameter.ViewComponents.Controls;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public class View
    {
        /// <summary>
        /// Each count is written in XML as its number, such as Columns="6", and only these six
        /// counts can be read.
        /// </summary>
        [Serializable]
        public enum ColumnsCount
        {
            [XmlEnum("1")]
            ColumnsCount1 = 1,
            [XmlEnum("2")]
            ColumnsCount2 = 2,
            [XmlEnum("3")]
            ColumnsCount3 = 3,
            [XmlEnum("4")]
            ColumnsCount4 = 4,
            [XmlEnum("6")]
            ColumnsCount6 = 6,
            [XmlEnum("12")]
            ColumnsCount12 = 12,
        }

        [XmlAttribute(AttributeName = "Id")]
        public string Id { get; set; }

        [XmlElement(ElementName = "Row")]
        public List<Row> Rows { get; set; }

        [XmlElement(ElementName = "Button")]
        public List<Button> Buttons { get; set; }

        [XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }

        /// <summary>
        /// Four columns is the default when the attribute is missing.
        /// </summary>
        [XmlAttribute(AttributeName = "Columns")]
        public ColumnsCount Columns { get; set; } = ColumnsCount.ColumnsCount4;
    }
}
