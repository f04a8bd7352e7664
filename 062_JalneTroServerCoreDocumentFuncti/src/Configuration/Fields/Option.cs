using System;
using System.Xml.Serialization;

namespace JalneTro.Server.CoreDocumentFunctions.Forms.Configuration.Fields
{
    /// <summary>
    /// See <see cref="Choice"/> to check how this class is used.
    /// </summary>
    [Serializable]
    public class Option
    {
        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string Label { get; set; }
    }
}
