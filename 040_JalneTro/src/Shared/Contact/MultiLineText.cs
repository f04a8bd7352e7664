/*
 * Stores lines of text, each serialized as a Line element; the list starts empty.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Shared.Contact
{
    [Serializable]
    public class MultiLineText
    {
        public MultiLineText()
        {
            Lines = new List<string>();
        }

        [XmlElement(ElementName = "Line")]
        public List<string> Lines { get; set; }
    }
}
