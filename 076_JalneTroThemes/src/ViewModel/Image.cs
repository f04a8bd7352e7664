using System.Xml.Serialization;

namespace JalneTro.Themes.ViewModel
{
    /// <summary>
    /// A named document image and the profile image field that replaces it.
    /// </summary>
    public class Image
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("id")]
        public string Id { get; set; }
    }
}
