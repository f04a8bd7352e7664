/*
 * Flattens an object graph into a dictionary from property path to value, in the dotted and
 * bracketed path form that ObjectHelper parses. Literal-typed values are stored as they are, enums
 * as their names, arrays as a Length entry plus one entry per element, and other objects are
 * walked recursively under a "Name." prefix. Null values produce no entry. Objects already visited
 * are detected by reference identity and either skipped or rejected, depending on the loop
 * behavior.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace JalneTro.Scripting.Mapping.ObjectMapping
{
	public class PropertiesToDictionaryConverter<T>
	{
		private readonly ObjectHelper _objHelper = new ObjectHelper();

		/// <summary>
		/// Compares by object identity and identity hash, so objects that override Equals are still
		/// tracked one instance at a time.
		/// </summary>
		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);
			public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
		}

		public IDictionary<string, object> GetPublicPropertiesAsValues(T obj, string prefix = "", bool recursive = true,
			PropertyMappingLoopBehavior loopBehavior = PropertyMappingLoopBehavior.Ignore)
		{
			var result = new Dictionary<string, object>();
			var antiInfiniteLoop = new HashSet<object>(new ReferenceComparer());
			GetPublicPropertiesAsValues(result, antiInfiniteLoop, obj, prefix, recursive, loopBehavior);

			return result;
		}

		private void GetPublicPropertiesAsValues(Dictionary<string, object> result, HashSet<object> antiInfiniteLoop,
			object obj, string prefix, bool recursive, PropertyMappingLoopBehavior loopBehavior)
		{
			if (obj == null)
			{
				return;
			}

			// The set is never emptied during one call, so an object reached a second time by any
			// route, not only through a cycle, triggers the loop behavior.
			if (!antiInfiniteLoop.Add(obj))
			{
				//we already handled this object during the current serialization
				switch (loopBehavior)
				{
					case PropertyMappingLoopBehavior.Disallow:
						throw new InvalidOperationException(
							$"Loops cannot be present! Prefix: {prefix} ObjType: {obj.GetType()} Obj.ToString(): {obj}");
					case PropertyMappingLoopBehavior.Ignore:
						return;
					default:
						throw new ArgumentException("Unexpect enumeration value");
				}
			}

			var type = obj.GetType();
			foreach (var property in _objHelper.GetProperties(type))
			{
				var currentName = prefix + property.Name;
				var value = property.GetValue(obj);

				AddResult(result, antiInfiniteLoop, recursive, loopBehavior, currentName, value);
			}
		}

		private void AddResult(Dictionary<string, object> result, HashSet<object> antiInfiniteLoop, bool recursive,
			PropertyMappingLoopBehavior loopBehavior, string currentName, object value)
		{
			if (value == null)
			{
				return;
			}

			var valType = value.GetType();
			if (ObjectHelper.LiteralTypes.Contains(valType))
			{
				result.Add(currentName, value);
			}
			else if (valType.IsArray && value != null)
			{
				AddArray(result, antiInfiniteLoop, (Array) value, currentName, true, loopBehavior);
			}
			else if (valType.IsEnum)
			{
				result.Add(currentName, value.ToString());
			}
			else if (recursive)
			{
				GetPublicPropertiesAsValues(result, antiInfiniteLoop, value, currentName + ".", true, loopBehavior);
			}
		}

		private void AddArray(Dictionary<string, object> result, HashSet<object> antiInfiniteLoop,
			Array array, string prefix, bool recursive, PropertyMappingLoopBehavior loopBehavior)
		{
			// Example: an array property Tags holding two strings adds "Tags.Length" = 2,
			// "Tags[0]" and "Tags[1]"; null elements add no entry.
			result.Add($"{prefix}.Length", array.Length);
			for (var i = 0; i < array.Length; i++)
			{
				var value = array.GetValue(i);
				var currentName = $"{prefix}[{i}]";

				AddResult(result, antiInfiniteLoop, recursive, loopBehavior, currentName, value);
			}
		}
	}

	public enum PropertyMappingLoopBehavior
	{
		Disallow,
		Ignore
	}
}
