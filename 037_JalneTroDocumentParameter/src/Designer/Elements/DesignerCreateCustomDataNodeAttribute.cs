using System;

namespace JalneTro.DocumentParameter.Designer.Elements
{
    /// <summary>
    /// Says whether the designer creates a custom data node for a control, and of which type
    /// (the node element name, e.g. "TextNode").
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DesignerCreateCustomDataNodeAttribute : Attribute
    {
        public DesignerCreateCustomDataNodeAttribute(string value)
        {
            Value = value;
            Include = true;
        }

        public DesignerCreateCustomDataNodeAttribute(bool include)
        {
            Include = include;
        }

        public string Value { get; }

        public bool Include { get; }
    }
}
