/*
 * Groups the data nodes of one named section of content, either as loose nodes or inside NodeGroup
 * containers, along with optional window size limits. The XElement constructor only reads the six
 * size attributes. Callers then feed each child element to AddDataNodeOrNodeGroup, which sends
 * NodeGroup elements to AddDataNodeGroup and everything else to the CustomDataNode.ConvertFrom
 * factory. ToString writes an element named after Name containing all loose nodes followed by all
 * groups, and GetNodes flattens both lists for callers that need every node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    /// <summary>
    /// The known types and XmlInclude list tell DataContract and XmlSerializer which concrete node
    /// and image classes may appear in the polymorphic lists.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Image))]
    [KnownType(typeof(Bitmap))]
    [KnownType(typeof(System.Drawing.Imaging.Metafile))]
    [XmlInclude(typeof(LabelNode))]
    [XmlInclude(typeof(TextNode))]
    [XmlInclude(typeof(DateTimeNode))]
    [XmlInclude(typeof(CheckBoxNode))]
    [XmlInclude(typeof(ImageNode))]
    [XmlInclude(typeof(ToolNode))]
    [XmlInclude(typeof(ComboBoxNode))]
    [XmlInclude(typeof(BookmarkNode))]
    [XmlInclude(typeof(XPathNode))]
    [XmlInclude(typeof(CollectionNode))]
    [XmlInclude(typeof(RawTextNode))]
    public class CustomContentSection
    {
        /// <summary>
        /// Nodes that sit directly in the section, in the order they were added.
        /// </summary>
        [DataMember] public List<CustomDataNode> DataNodes = new List<CustomDataNode>();
        
        [DataMember] public List<CustomDataNodeGroup> DataNodeGroups = new List<CustomDataNodeGroup>();

        public CustomContentSection()
        {
        }

        public CustomContentSection(XElement element)
        {
            // Each size attribute is matched by its exact lowercase name; a missing or non-integer
            // value leaves the property at 0, which ToString treats as unset.
            int result;
            var windowwidthAttr = element.Attribute("windowwidth");
            if (windowwidthAttr != null && int.TryParse(windowwidthAttr.Value, out result))
            {
                WindowWidth = result;
            }

            windowwidthAttr = element.Attribute("windowheight");
            if (windowwidthAttr != null && int.TryParse(windowwidthAttr.Value, out result))
            {
                WindowHeight = result;
            }

            windowwidthAttr = element.Attribute("minwindowwidth");
            if (windowwidthAttr != null && int.TryParse(windowwidthAttr.Value, out result))
            {
                MinWindowWidth = result;
            }

            windowwidthAttr = element.Attribute("maxwindowwidth");
            if (windowwidthAttr != null && int.TryParse(windowwidthAttr.Value, out result))
            {
                MaxWindowWidth = result;
            }

            windowwidthAttr = element.Attribute("minwindowheight");
            if (windowwidthAttr != null && int.TryParse(windowwidthAttr.Value, out result))
            {
                MinWindowHeight = result;
            }

            windowwidthAttr = element.Attribute("maxwindowheight");
            if (windowwidthAttr != null && int.TryParse(windowwidthAttr.Value, out result))
            {
                MaxWindowHeight = result;
            }
        }

        /// <summary>
        /// Used as the element name in ToString; the XElement constructor does not read it, so it
        /// has to be assigned before serializing.
        /// </summary>
        [DataMember]
        [XmlAttribute]
        public string Name { get; set; }

        [DataMember]
        [XmlAttribute]
        public int WindowWidth { get; set; }

        [DataMember]
        [XmlAttribute]
        public int WindowHeight { get; set; }

        [DataMember]
        [XmlAttribute]
        public int MinWindowWidth { get; set; }

        [DataMember]
        [XmlAttribute]
        public int MaxWindowWidth { get; set; }

        [DataMember]
        [XmlAttribute]
        public int MinWindowHeight { get; set; }

        [DataMember]
        [XmlAttribute]
        public int MaxWindowHeight { get; set; }

        /// <summary>
        /// Elements named NodeGroup become groups; any other name goes to the node factory, which
        /// throws ArgumentException for names it does not know.
        /// </summary>
        public void AddDataNodeOrNodeGroup(XElement element)
        {
            if (element.Name.LocalName == CustomDataNodeGroup.ElementName)
            {
                AddDataNodeGroup(element);
            }
            else
            {
                AddDataNode(element);
            }
        }

        private void AddDataNode(XElement element)
        {
            CustomDataNode node = CustomDataNode.ConvertFrom(element);
            DataNodes.Add(node);
        }

        private void AddDataNodeGroup(XElement element)
        {
            string elementName = element.Name.LocalName;
            if (elementName != CustomDataNodeGroup.ElementName)
            {
                throw new ArgumentException("Can not create CustomDataNodeGroup from element with name \"" + elementName + "\"");
            }

            CustomDataNodeGroup customDataNodeGroup = new CustomDataNodeGroup(element);
            // Each child element becomes a node; if any child has an unknown name, the exception
            // leaves the partly built group out of DataNodeGroups, because the group is added only
            // after the loop.
            foreach (var node in element.Nodes())
            {
                var childElement = node as XElement;
                if (childElement != null)
                {
                    CustomDataNode dataNode = CustomDataNode.ConvertFrom(childElement);
                    customDataNodeGroup.DataNodes.Add(dataNode);
                }
            }

            DataNodeGroups.Add(customDataNodeGroup);
        }

        public override string ToString()
        {
            StringBuilder serializedSection = new StringBuilder();
            serializedSection.Append("<" + System.Security.SecurityElement.Escape(Name));

            var extraAttributePropertyValuePairs = new Dictionary<string, int>
            {
                { "windowwidth", WindowWidth },
                { "windowheight", WindowHeight },
                { "minwindowwidth", MinWindowWidth },
                { "maxwindowwidth", MaxWindowWidth },
                { "minwindowheight", MinWindowHeight },
                { "maxwindowheight", MaxWindowHeight }
            };

            // Zero values are skipped, so a section named Main with WindowWidth 800 and all other
            // sizes 0 opens as <Main windowwidth="800">.
            foreach (var attr in extraAttributePropertyValuePairs)
            {
                if (attr.Value != 0)
                {
                    serializedSection.Append($" {attr.Key}=\"{attr.Value}\"");
                }
            }
            
            serializedSection.AppendLine(">");

            // All loose nodes are written before all groups, so an input that interleaved nodes
            // and groups comes back with the groups moved to the end.
            foreach (var node in DataNodes)
            {
                // A node whose ToString returns an empty string, such as a combo box without
                // options, still adds a blank line here.
                serializedSection.AppendLine(node.ToString());
            }

            foreach (var nodeGroup in DataNodeGroups)
            {
                serializedSection.AppendLine(nodeGroup.ToString());
            }

            serializedSection.AppendLine("</" + System.Security.SecurityElement.Escape(Name) + ">");

            return serializedSection.ToString();
        }

        /// <summary>
        /// Returns a new list, loose nodes first and then each group's nodes in group order; the
        /// node objects themselves are shared with the section.
        /// </summary>
        public IEnumerable<CustomDataNode> GetNodes()
        {
            var allNodes = new List<CustomDataNode>();
            allNodes.AddRange(DataNodes);
            allNodes.AddRange(
                DataNodeGroups.SelectMany(x => x.DataNodes));
            return allNodes;
        }
    }
}
