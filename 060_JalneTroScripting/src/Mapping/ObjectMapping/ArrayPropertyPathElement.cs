/*
 * Property path element for an indexed property access, keeping the index as unparsed text
 * alongside the base element's types and property.
 */
using System;
using System.Reflection;

namespace JalneTro.Scripting.Mapping.ObjectMapping
{
    public class ArrayPropertyPathElement : PropertyPathElement
    {
        public string Index { get; }

        public ArrayPropertyPathElement(Type currentType, Type resultingType, PropertyInfo propertyInfo, string index) : base(currentType, resultingType, propertyInfo)
        {
            Index = index;
        }
    }
}
