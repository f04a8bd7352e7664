using System.Xml.Serialization;

namespace JalneTro.DocumentParameter.ViewComponents
{
    /// <summary>
    /// Base for elements that may stand in for another, already defined element instead of defining
    /// their own.
    /// </summary>
    public abstract class ReferenceElement
    {
        /// <summary>
        /// Provides the ability to reference a different, already defined ui element, instead of creating a new one.
        /// Only the property <see cref="BaseControl.Bind"/> can be overwritten by the element which references this one.
        /// All others will not be overwritten or will lead to an undefined state.
        /// </summary>
        [XmlAttribute("ReferenceKey")]
        public string ReferenceKey { get; set; }

        /// <summary>
        /// Radio Buttons which belong together, set this value to the same on all elements in this group.
        /// </summary>
        [XmlAttribute("ReferenceGroup")]
        public string ReferenceGroup { get; set; }

        /// <summary>
        /// True for any non-empty ReferenceKey, including whitespace.
        /// </summary>
        [XmlIgnore]
        public bool IsReferenceElement => !string.IsNullOrEmpty(ReferenceKey);
    }
}
