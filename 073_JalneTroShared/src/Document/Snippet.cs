/*
 * Describes one snippet entry as XML attributes, with its data as element text, and has helpers to
 * classify it and compare it with other entries.
 */
using System;
using System.Xml.Serialization;

namespace JalneTro.Shared.Document
{
    [Serializable]
    public class Snippet
    {
        [XmlAttribute("id")] public Guid Id { get; set; }

        [XmlAttribute("bookmark")] public string Bookmark { get; set; }

        [XmlAttribute("parser")] public string Parser { get; set; }

        [XmlAttribute("type")] public string Type { get; set; }

        [XmlAttribute("nodeId")] public string NodeId { get; set; }

        [XmlAttribute("update")] public bool Update { get; set; }

        [XmlText] public string Data { get; set; }

        /// <summary>
        /// A snippet with an Id but no Data text counts as internal; one with a NodeId counts as
        /// coming from a script.
        /// </summary>
        [XmlIgnore] public bool IsInternal => Id != Guid.Empty && string.IsNullOrEmpty(Data);

        [XmlIgnore] public bool IsFromScript => !string.IsNullOrEmpty(NodeId);

        public bool IsEqual(Snippet other)
        {
            // Parser, Update and Data are ignored here. Key below also drops NodeId, so two
            // snippets can share a Key and still differ under IsEqual.
            return other != null && other.Bookmark == Bookmark && other.Id == Id && other.NodeId == NodeId &&
                   other.Type == Type;
        }

        public (string bookmark, Guid id, string type) Key => (Bookmark, Id, Type);
    }
}
