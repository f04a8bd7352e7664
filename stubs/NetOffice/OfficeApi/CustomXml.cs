// Stand-in for NetOffice OfficeApi.dll: custom XML parts of a document. A part keeps the XML it was given
// (in an XmlDocument); its nodes are views of that XML. Prefixes ns0, ns1, ... map the part's namespaces as in Office.
// Add and Delete raise the collection's events, as Office does.
using System;
using System.Linq;
using System.Xml;
using NetOffice.OfficeApi.Enums;

namespace NetOffice.OfficeApi
{
    public delegate void CustomXMLParts_PartAfterAddEventHandler(CustomXMLPart NewPart);

    public delegate void CustomXMLParts_PartBeforeDeleteEventHandler(CustomXMLPart OldPart);

    public delegate void CustomXMLParts_PartAfterLoadEventHandler(CustomXMLPart Part);

    public class CustomXMLParts : StandInCollection<CustomXMLPart>
    {
        public event CustomXMLParts_PartAfterAddEventHandler PartAfterAddEvent;

        public event CustomXMLParts_PartBeforeDeleteEventHandler PartBeforeDeleteEvent;

        public event CustomXMLParts_PartAfterLoadEventHandler PartAfterLoadEvent;

        public CustomXMLPart Add(string XML = null, object SchemaCollection = null)
        {
            var part = new CustomXMLPart(this);
            if (XML != null)
            {
                part.LoadXML(XML);
            }

            InnerList.Add(part);
            PartAfterAddEvent?.Invoke(part);
            return part;
        }

        internal void Remove(CustomXMLPart part)
        {
            PartBeforeDeleteEvent?.Invoke(part);
            InnerList.Remove(part);
        }

        public CustomXMLParts SelectByNamespace(string NamespaceURI)
        {
            var parts = new CustomXMLParts();
            parts.InnerList.AddRange(InnerList.Where(p => p.NamespaceURI == NamespaceURI));
            return parts;
        }
    }

    public class CustomXMLPart : COMObject
    {
        private readonly CustomXMLParts parts;
        private readonly XmlDocument xml = new XmlDocument();

        public CustomXMLPart(CustomXMLParts parts)
        {
            this.parts = parts;
            NamespaceManager = new CustomXMLPrefixMappings(xml);
        }

        public string Id { get; } = Guid.NewGuid().ToString("B").ToUpperInvariant();

        public bool BuiltIn { get; set; }

        public string XML => xml.OuterXml;

        public string NamespaceURI => xml.DocumentElement?.NamespaceURI ?? string.Empty;

        public CustomXMLNode DocumentElement => CustomXMLNode.For(this, xml.DocumentElement);

        public CustomXMLPrefixMappings NamespaceManager { get; }

        internal void LoadXML(string XML)
        {
            xml.LoadXml(XML);
        }

        public CustomXMLNode SelectSingleNode(string XPath)
        {
            return CustomXMLNode.For(this, xml.SelectSingleNode(XPath, NamespaceManager.Manager));
        }

        public void Delete()
        {
            parts?.Remove(this);
        }
    }

    /// <summary>The prefixes of a part: ns0, ns1, ... for its namespaces in document order.</summary>
    public class CustomXMLPrefixMappings : COMObject
    {
        private readonly XmlDocument xml;

        public CustomXMLPrefixMappings(XmlDocument xml)
        {
            this.xml = xml;
        }

        internal XmlNamespaceManager Manager
        {
            get
            {
                var manager = new XmlNamespaceManager(xml.NameTable);
                var uris = xml.SelectNodes("//namespace::*").Cast<XmlNode>().Select(n => n.Value)
                    .Where(u => u != "http://www.w3.org/XML/1998/namespace").Distinct().ToList();
                for (var i = 0; i < uris.Count; i++)
                {
                    manager.AddNamespace("ns" + i, uris[i]);
                }

                return manager;
            }
        }

        public string LookupPrefix(string NamespaceURI)
        {
            return Manager.LookupPrefix(NamespaceURI) ?? string.Empty;
        }
    }

    public class CustomXMLNodes : StandInCollection<CustomXMLNode>
    {
    }

    /// <summary>A node of a part's XML.</summary>
    public class CustomXMLNode : COMObject
    {
        private readonly XmlNode node;

        private CustomXMLNode(CustomXMLPart part, XmlNode node)
        {
            OwnerPart = part;
            this.node = node;
        }

        internal static CustomXMLNode For(CustomXMLPart part, XmlNode node) => node == null ? null : new CustomXMLNode(part, node);

        internal CustomXMLPart OwnerPart { get; }

        public string BaseName => node.LocalName;

        public MsoCustomXMLNodeType NodeType =>
            node.NodeType == XmlNodeType.Attribute ? MsoCustomXMLNodeType.msoCustomXMLNodeAttribute
            : node.NodeType == XmlNodeType.Text ? MsoCustomXMLNodeType.msoCustomXMLNodeText
            : MsoCustomXMLNodeType.msoCustomXMLNodeElement;

        public string NodeValue
        {
            get { return node.Value ?? node.InnerText; }
            set { if (node.NodeType == XmlNodeType.Element) node.InnerText = value; else node.Value = value; }
        }

        public string Text
        {
            get { return node.InnerText; }
            set { node.InnerText = value; }
        }

        public CustomXMLNodes Attributes => Wrap(node.Attributes?.Cast<XmlNode>());

        public CustomXMLNodes ChildNodes => Wrap(node.ChildNodes.Cast<XmlNode>());

        private CustomXMLNodes Wrap(System.Collections.Generic.IEnumerable<XmlNode> nodes)
        {
            var result = new CustomXMLNodes();
            result.InnerList.AddRange((nodes ?? Enumerable.Empty<XmlNode>()).Select(n => new CustomXMLNode(OwnerPart, n)));
            return result;
        }
    }
}
