/*
 * Turns dotted property paths such as "A.B[2].C" into a sequence of reflected path elements,
 * starting at type T and following each property's type, and caches each type's readable
 * non-indexed public properties. The dictionary converter reuses the same cache to list an
 * object's properties. Unknown names, malformed brackets or brackets on a non-array property raise
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace JalneTro.Scripting.Mapping.ObjectMapping
{
	public class ObjectHelper
	{
		/// <summary>
		/// Types written out as single values instead of being walked into by the dictionary
		/// converter.
		/// </summary>
		public static HashSet<Type> LiteralTypes { get; } = new HashSet<Type>{ typeof(sbyte), typeof(short),
			typeof(int), typeof(long), typeof(byte), typeof(ushort), typeof(uint), typeof(ulong),
			typeof(float), typeof(double), typeof(decimal), typeof(string),
			typeof(char), typeof(bool), typeof(DateTime), typeof(Guid),
			typeof(TimeSpan), typeof(Uri)};

		/// <summary>
		/// Per-instance cache from type to its properties, keyed by exact, case-sensitive name and
		/// filled on first request by MapProperties.
		/// </summary>
		private readonly Dictionary<Type, Dictionary<string, PropertyInfo>> _propertyInfos = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

		/// <summary>
		/// An iterator: parsing happens as the caller enumerates, so an invalid segment throws only
		/// when reached, and the out parameter carries each segment's resulting type into the next.
		/// </summary>
		public IEnumerable<PropertyPathElement> ParsePropertyPath<T>(string id)
		{
			var currentType = typeof(T);
			var pathElements = id.Split('.');
			for (var i = 0; i < pathElements.Length; i++)
			{
				if (pathElements[i].EndsWith("]"))
				{
					yield return ParseArrayPropPathElement(currentType, pathElements[i], out currentType);
				}
				else
				{
					yield return ParsePropertyPropPathElement(currentType, pathElements[i], out currentType);
				}
			}
		}

		private PropertyPathElement ParsePropertyPropPathElement(Type currentType, string pathElement, out Type resultingType)
		{
			MapProperties(currentType);

			if (!_propertyInfos[currentType].TryGetValue(pathElement, out var property))
			{
				throw new ArgumentException($"{pathElement} was not found on {currentType.FullName}");
			}
			resultingType = property.PropertyType;

			return new PropertyPropertyPathElement(currentType, resultingType, property);
		}

		private PropertyPathElement ParseArrayPropPathElement(Type currentType, string pathElement, out Type resultingType)
		{
			MapProperties(currentType);
			var leftegde = pathElement.IndexOf('[');
			var rightedge = pathElement.IndexOf(']');
			// Rejects segments with no name before "[" (for example "[0]") or with "]" before "[";
			// an empty index as in "Items[]" passes and is kept as an empty string.
			if (leftegde < 1 || rightedge < leftegde)
			{
				throw new ArgumentException($"{pathElement} is malformed.");
			}
			var entryName = pathElement.Substring(0, leftegde);
			var index = pathElement.Substring(leftegde + 1, rightedge - leftegde - 1);

			if (!_propertyInfos[currentType].TryGetValue(entryName, out var property))
			{
				throw new ArgumentException($"{entryName} was not found on {currentType.FullName}");
			}
			if (!property.PropertyType.IsArray)
			{
				throw new ArgumentException($"{entryName} on {currentType.FullName} is not an array.");
			}
			// Later segments resolve against the element type, so "Items[2].Name" looks up Name on
			// the array's element type.
			resultingType = property.PropertyType.GetElementType();

			return new ArrayPropertyPathElement(currentType, resultingType, property, index);
		}

		public void MapProperties(Type type)
		{
			if (!_propertyInfos.ContainsKey(type))
			{
				_propertyInfos[type] = type.GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToDictionary(p => p.Name);
			}
		}

		internal IEnumerable<PropertyInfo> GetProperties(Type type)
		{
			MapProperties(type);
			return _propertyInfos[type].Values;
		}
	}
}
