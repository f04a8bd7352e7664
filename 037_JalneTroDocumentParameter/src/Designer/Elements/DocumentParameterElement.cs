using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using JalneTro.DocumentParameter.Designer.Elements.Properties;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.Server.DocumentParameter.ViewComponents;

namespace JalneTro.DocumentParameter.Designer.Elements
{
    /// <summary>
    /// Base of everything the designer places and edits: controls, rows and custom data nodes.
    /// </summary>
    public abstract class DocumentParameterElement : ReferenceElement, INotifyPropertyChanged
    {
        private readonly List<DocumentParameterElement> oppositeElements = new List<DocumentParameterElement>();
        private bool isSelected;
        private List<BaseControlProperty> properties;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after a designer property of this element has been set.
        /// </summary>
        public event ParameterPropertyChangedHandler ParameterPropertyChanged;

        /// <summary>
        /// Raised when the element asks to be removed from where it is placed.
        /// </summary>
        public event RemoveElementHandler RemoveElement;

        [XmlIgnore]
        public virtual string Id { get; set; }

        [XmlIgnore]
        public abstract string Name { get; }

        [XmlIgnore]
        public bool Deletable { get; set; } = true;

        [XmlIgnore]
        public bool IsSelected
        {
            get => isSelected;
            private set
            {
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        /// <summary>
        /// The designer properties, as <see cref="LoadDesignerElementProperties"/> loaded them; loaded on
        /// first use where it was not called.
        /// </summary>
        [XmlIgnore]
        public List<BaseControlProperty> Properties
        {
            get
            {
                if (properties == null)
                {
                    LoadDesignerElementProperties(null);
                }

                return properties;
            }
        }

        public void Select() => IsSelected = true;

        public void Unselect() => IsSelected = false;

        /// <summary>
        /// Asks to be removed; elements that are not deletable stay.
        /// </summary>
        public void Delete()
        {
            if (Deletable)
            {
                RemoveElement?.Invoke(this);
            }
        }

        /// <summary>
        /// Links an element whose opposite properties follow the changes of this one.
        /// </summary>
        public void RegisterOppositeElements(DocumentParameterElement element)
        {
            if (!oppositeElements.Contains(element))
            {
                oppositeElements.Add(element);
            }
        }

        /// <summary>
        /// Loads the properties marked with <see cref="DesignerElementAttribute"/> in their order; a change of
        /// one sets the property and is then passed to <paramref name="valueChanged"/>.
        /// </summary>
        public void LoadDesignerElementProperties(ValueChangedHandler valueChanged)
        {
            properties = GetType().GetProperties()
                .Select(p => new BaseControlProperty(this, p, p.GetCustomAttribute<DesignerElementAttribute>(true)))
                .Where(p => p.Attribute != null && p.Attribute.Visible)
                .OrderBy(p => p.Attribute.Order)
                .ToList();

            foreach (var property in properties)
            {
                property.ValueChanged += (p, value) => SetParameterProperty(p.Name, value);
                if (valueChanged != null)
                {
                    property.ValueChanged += valueChanged;
                }
            }
        }

        /// <summary>
        /// Sets a property from the designer, converting the value to the property's type, and hands the
        /// value on to the opposite property of the linked elements.
        /// </summary>
        public void SetParameterProperty(string name, object value)
        {
            var property = GetType().GetProperty(name);
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                value = Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture);
            }

            if (Equals(property.GetValue(this), value))
            {
                return;
            }

            property.SetValue(this, value);

            var opposite = property.GetCustomAttribute<DesignerElementAttribute>(true)?.OppositeProperty;
            if (opposite != null)
            {
                foreach (var element in oppositeElements.Where(e => e.GetType().GetProperty(opposite) != null))
                {
                    element.SetParameterProperty(opposite, value);
                }
            }

            ParameterPropertyChanged?.Invoke(this, name, value);
        }
    }
}
