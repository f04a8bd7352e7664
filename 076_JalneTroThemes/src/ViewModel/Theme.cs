using System.Xml.Serialization;

namespace JalneTro.Themes.ViewModel
{
    /// <summary>
    /// A theme and the semicolon-separated organization units it applies to.
    /// </summary>
    public class Theme
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("organizationUnitId")]
        public string OrganizationUnitId { get; set; }
    }
}
