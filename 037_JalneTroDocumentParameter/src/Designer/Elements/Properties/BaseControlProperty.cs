using System.Reflection;
using JalneTro.DocumentParameter.Designer.Helpers;

namespace JalneTro.DocumentParameter.Designer.Elements.Properties
{
    /// <summary>
    /// One designer property of an element, edited through <see cref="Value"/>.
    /// </summary>
    public class BaseControlProperty
    {
        private readonly DocumentParameterElement element;
        private readonly PropertyInfo property;

        public BaseControlProperty(DocumentParameterElement element, PropertyInfo property, DesignerElementAttribute attribute)
        {
            this.element = element;
            this.property = property;
            Attribute = attribute;
        }

        public event ValueChangedHandler ValueChanged;

        public DesignerElementAttribute Attribute { get; }

        public string Name => property.Name;

        /// <summary>
        /// Reads the element's property; setting it raises <see cref="ValueChanged"/>, which sets it.
        /// </summary>
        public object Value
        {
            get => property.GetValue(element);
            set => ValueChanged?.Invoke(this, value);
        }
    }
}
