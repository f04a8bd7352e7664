/*
 * Maps an XML interface description onto objects through XmlSerializer: the root carries XPath
 * attributes and repeated Node and NodeCollection children, and collections can nest inside each
 * other to any depth.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Server.CustomInterfaceConnector
{
    [System.Serializable]
    public class InterfaceDescription
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Description;
        [XmlAttribute]
        public string ItemXPath;
        [XmlAttribute]
        public string ValueXPath;

        /// <summary>
        /// Because there is no wrapper element, each Node element sits directly under the root
        /// element.
        /// </summary>
        [XmlElement("Node")]
        public List<Node> Nodes;

        [XmlElement("NodeCollection")]
        public List<NodeCollection> NodeCollections;

        [System.Serializable]
        public class Node
        {
            [XmlAttribute]
            public string Id;
            [XmlAttribute]
            public string XPath;
            /// <summary>
            /// If the Tracked attribute is absent, it deserializes as false.
            /// </summary>
            [XmlAttribute]
            public bool Tracked;
            [XmlAttribute]
            public string Label;
            [XmlAttribute]
            public string Type;
            /// <summary>
            /// Takes the element's inner text, not an attribute.
            /// </summary>
            [XmlText]
            public string PlaceholderText;
        }
        [System.Serializable]
        public class NodeCollection
        {
            [XmlAttribute]
            public string Id;
            [XmlAttribute]
            public string XPath;
            [XmlElement("Node")]
            public List<Node> Nodes;

            /// <summary>
            /// This self-reference is what lets a collection contain further collections.
            /// </summary>
            [XmlElement("NodeCollection")]
            public List<NodeCollection> NodeCollections;
        }
    }


}
