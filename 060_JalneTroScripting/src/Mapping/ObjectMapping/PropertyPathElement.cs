/*
 * Describes one resolved step of a property path: the type it is read on, the type it yields and
 * the reflected property behind it.
 */
using System;
using System.Reflection;

namespace JalneTro.Scripting.Mapping.ObjectMapping
{
	public abstract class PropertyPathElement
	{
		public PropertyPathElement(Type currentType, Type resultingType, PropertyInfo propertyInfo)
		{
			CurrentType = currentType;
			ResultingType = resultingType;
			PropertyInfo = propertyInfo;
		}

		public Type CurrentType { get; }
		public Type ResultingType { get; }
		public PropertyInfo PropertyInfo { get; }
	}

	/// <summary>
	/// A plain property step, as opposed to an array-indexed one.
	/// </summary>
	public class PropertyPropertyPathElement : PropertyPathElement
	{
		public PropertyPropertyPathElement(Type currentType, Type resultingType, PropertyInfo propertyInfo) : base(currentType, resultingType, propertyInfo)
		{
		}
	}
}
