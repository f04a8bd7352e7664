using System;
using System.Collections.Generic;
using System.Linq;

namespace JalneTro.Scripting.Mapping.ObjectMapping
{
	public class AutoPropertyMappingFunction<T>
	{
		private readonly ObjectHelper _objectHelper = new ObjectHelper();

		/// <summary>
		/// Walks a dotted path such as "Items[2].Name" from targetObject, creating null
		/// intermediate objects and growing arrays, then writes value at the final element.
		/// </summary>
		public void MappingFunction(string id, object value, T targetObject)
		{
			object currentObject = targetObject;

			var path = _objectHelper.ParsePropertyPath<T>(id).ToArray();
			int i;
			// Stops one short of the end so the last element is written with value rather than
			// initialized with a default.
			for (i = 0; i < path.Length - 1; i++)
			{
				var entry = path[i];
				if (entry is PropertyPropertyPathElement prop)
				{
					// A path ending in "Arr.Length" only sizes the array; e.g. "Arr.Length" with
					// value "5" grows Arr to 5 slots and writes nothing else.
					if (i == path.Length - 2 && prop.PropertyInfo.PropertyType.IsArray && path[path.Length - 1].PropertyInfo.Name == "Length")
					{
						EnsureArrayLength(currentObject, prop, value);
						return;
					}
					else
					{
						currentObject = IntializeProperty(prop, currentObject);
					}
				}
				else if (entry is ArrayPropertyPathElement array)
				{
					// Passing null reuses the element or makes a new default one and continues into it, so
					// "Arr[3].Name" works on an empty Arr.
					currentObject = InitializeArrayElement(array, currentObject, null);
				}
			}

			if (path[path.Length - 1] is PropertyPropertyPathElement lastProp)
			{
				lastProp.PropertyInfo.SetValue(currentObject, MappingHelper.GetValueAs(lastProp.ResultingType, value));
				return;
			}
			else if (path[path.Length - 1] is ArrayPropertyPathElement lastEntry)
			{
				//If the array is targeted directly (RootEntries), the array is an empty string rather than a number.
				//In this case, we want to keep the current value, ie the added value.
				InitializeArrayElement(lastEntry, currentObject, value);
				return;
			}
		}

		/// <summary>
		/// Only grows: a smaller length leaves the existing array untouched, and value must parse
		/// as an int or this throws.
		/// </summary>
		private void EnsureArrayLength(object currentObject, PropertyPropertyPathElement property, object value)
		{
			int length = int.Parse(value.ToString());
			var currentArray = (Array)property.PropertyInfo.GetValue(currentObject);
			if (currentArray == null || currentArray.Length < length)
			{
				var newArray = Array.CreateInstance(property.PropertyInfo.PropertyType.GetElementType(), length);
				currentArray?.CopyTo(newArray, 0);
				currentArray = newArray;
				property.PropertyInfo.SetValue(currentObject, currentArray);
			}
		}

		private object InitializeArrayElement(ArrayPropertyPathElement array, object currentObject, object value = null)
		{
			// A non-numeric index, including the empty "Arr[]", appends one slot at the end.
			if (!int.TryParse(array.Index, out int index))
			{
				//We assume the intent is that a new element should be added.
				index = -1;
			}
			var currentArray = (Array)array.PropertyInfo.GetValue(currentObject);

			if (currentArray == null || currentArray.Length <= index || index < 0)
			{
				// Example: length 2 with index -1 gives size 3 and writes slot 2; index 4 gives
				// size 5, zero-filling the gap.
				int newSize = index < 0 ? (currentArray?.Length ?? 0) + 1 : (index + 1);
				var newArray = Array.CreateInstance(array.ResultingType, newSize);
				currentArray?.CopyTo(newArray, 0);
				currentArray = newArray;
				if (index < 0)
				{
					index = newArray.Length - 1;
				}
				array.PropertyInfo.SetValue(currentObject, currentArray);
			}

			if (value == null)
			{
				var existing = currentArray.GetValue(index);
				if (existing != null)
				{
					return existing;
				}
				//array.ResultingType is the element type, so cannot be null.
				value = Activator.CreateInstance(array.ResultingType);
			}
			// An intermediate "Arr[0]" keeps an existing element; only a missing one gets a
			// fresh instance.
			currentArray.SetValue(MappingHelper.GetValueAs(array.ResultingType, value), index);

			return value;
		}

		/// <summary>
		/// Value-type intermediates are rejected because writes would land on a boxed copy and be
		/// lost.
		/// </summary>
		private object IntializeProperty(PropertyPropertyPathElement property, object currentObject)
		{
			if (property.ResultingType.IsValueType)
			{
				throw new InvalidOperationException($"Property {property.PropertyInfo.Name} has type {property.ResultingType.FullName} is a value type and must be the last entry in a property path");
			}

			var value = property.PropertyInfo.GetValue(currentObject);
			if (value == null)
			{
				value = Activator.CreateInstance(property.ResultingType);
				property.PropertyInfo.SetValue(currentObject, value);
			}

			return value;
		}
	}
}
