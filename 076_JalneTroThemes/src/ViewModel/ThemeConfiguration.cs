using System.Collections.Generic;
using System.Xml.Serialization;

namespace JalneTro.Themes.ViewModel
{
    /// <summary>
    /// The Themes configuration: one Themes group per colour mode, read from and written to
    /// &lt;Configuration&gt;&lt;Themes type=".." default=".."&gt;...&lt;/Themes&gt;&lt;/Configuration&gt;.
    /// </summary>
    [XmlRoot("Configuration")]
    public class ThemeConfiguration
    {
        [XmlElement("Themes")]
        public List<Themes> Themes { get; set; } = new List<Themes>();
    }
}
