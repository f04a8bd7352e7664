/*
 * Describes the custom content window: its name and size attributes, the list of custom data
 * nodes, and optional extra views and data sources. The XmlArrayItem list maps each element name,
 * such as Text or ComboBox, to its Designer node subtype when the list is written or read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using JalneTro.DocumentParameter.ViewComponents;
using JalneTro.Server.DocumentParameter.DataSourceComponents;

namespace JalneTro.DocumentParameter.Designer.Models
{
    [System.Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class CustomContentSection : ConfigurationBase
    {
        private ViewContainer views;

        private DatasourceConfig dataSources;

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string WindowWidth { get; set; }

        [XmlAttribute]
        public string WindowHeight { get; set; }

        [XmlArray(Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("CustomDataNode", typeof(DesignerCustomDataNode), Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [XmlArrayItem("Text", typeof(DesignerTextNode))]
        [XmlArrayItem("CheckBox", typeof(DesignerCheckBoxNode))]
        [XmlArrayItem("DateTime", typeof(DesignerDateTimeNode))]
        [XmlArrayItem("ComboBox", typeof(DesignerComboBoxNode))]
        [XmlArrayItem("Label", typeof(DesignerLabelNode))]
        [XmlArrayItem("Image", typeof(DesignerImageNode))]
        public List<DesignerCustomDataNode> DataNodes { get; set; }

        [XmlElement("Views", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public ViewContainer Views
        {
            // Returns null while the container holds no views, so an empty Views element is left
            // out of the XML and Configuration.AllViews falls back to an empty list.
            get => views?.Views.Any() == true ? views : null;
            set => views = value;
        }

        [XmlElement("DataSources", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public DatasourceConfig DataSources
        {
            // Same rule as Views: a container whose data source list is null or empty reads back
            // as null.
            get => dataSources?.DataSources?.Any() == true ? dataSources : null;
            set => dataSources = value;
        }

        public CustomContentSection()
        {
            DataNodes = new List<DesignerCustomDataNode>();
            // Set through the property, so a new section still reports Views as null until a view
            // is added to the container.
            Views = new ViewContainer { Views = new List<ViewComponents.View>() };
        }
    }
}
