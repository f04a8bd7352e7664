using System;

namespace JalneTro.DocumentParameter.Designer.Elements
{
    /// <summary>
    /// Marks a property the designer shows and edits.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DesignerElementAttribute : Attribute
    {
        /// <summary>
        /// Position in the property list; properties without one come last.
        /// </summary>
        public int Order { get; set; } = int.MaxValue;

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Property of the linked element (control or data node) that takes the same value.
        /// </summary>
        public string OppositeProperty { get; set; }

        /// <summary>
        /// The type the value is edited as, where the property stores it as text.
        /// </summary>
        public Type OverrideType { get; set; }

        /// <summary>
        /// The values the property may take.
        /// </summary>
        public object[] Values { get; set; }

        /// <summary>
        /// The value is picked as a file, filtered by <see cref="ExtensionFilter"/>.
        /// </summary>
        public bool FilePicker { get; set; }

        public string ExtensionFilter { get; set; }
    }
}
