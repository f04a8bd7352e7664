/*
 * The shape that XML output is deserialized into: settings that decide whether, where and how a
 * file is written, and the element to write.
 */
using System.Xml.Linq;
using System.Xml.Serialization;

namespace JalneTro.Extractor
{
	public class Extractor
    {
        public ExtractorSettings Settings { get; set; }

	    [XmlAnyElement]
	    public XElement FileContent { get; set; }
    }

    public class ExtractorSettings
    {
        public bool Active { get; set; } 

        public string Path { get; set; }

        public string Extension { get; set; }

        public bool Hidden { get; set; }
    }
}
