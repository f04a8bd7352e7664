using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.ExportImport
{
	/// <summary>
	/// Builds a flat map of nested ExportImport propperties, which can then be converted to and from loosely typed dictionarys
	/// </summary>
	public class ExportImportMap
	{
		/// <summary>
		/// Maps are built once per root type and cached. The second check inside the lock avoids
		/// building one twice.
		/// </summary>
		public static ExportImportMap GetExportImportMap(Type root)
		{
			if (!ExportImportMaps.ContainsKey(root))
			{
				lock (ExportImportMaps)
				{
					if (!ExportImportMaps.ContainsKey(root))
					{
						ExportImportMaps.Add(root, new ExportImportMap(root));
					}
				}
			}
			return ExportImportMaps[root];
		}

		private static Dictionary<Type, ExportImportMap> ExportImportMaps = new Dictionary<Type, ExportImportMap>();
		private static Type attributeType = typeof(ExportImportDataAttribute);
		private ExportImportMap(Type root)
		{
			MapType("", "", root);
		}

		/// <summary>
		/// Maps the type AKA recursive analyses properties
		/// </summary>
		/// <param name="parentPath">The PropertyPath to the newly detected type</param>
		/// <param name="fieldPath">The field path to this type</param>
		/// <param name="root">The root.</param>
		private void MapType(string parentPath, string fieldPath, Type root)
		{
			// Only read/write properties carrying the attribute are mapped. Others are skipped,
			// even if their type is marked.
			var props = root.GetProperties()
				.Where(pi => pi.CanRead && pi.CanWrite && pi.GetCustomAttributes(attributeType, true).Length == 1) //filter properties that are not empty or can not read/write
				.ToArray();

			foreach (var prop in props)
			{
				CreateExportImportField(parentPath, fieldPath, prop);
			}
		}

		/// <summary>
		/// Checks if a property is primitive or a nested type
		/// </summary>
		/// <param name="info">The info.</param>
		/// <returns></returns>
		private void CreateExportImportField(string propertyPath, string fieldPath, PropertyInfo info)
		{
			// If the property's type carries the attribute, it is treated as nested and recursed
			// into. The type's Identifier is used and the property's own attribute is ignored.
			var typeAttributes = info.PropertyType.GetCustomAttributes(attributeType, true);
			//nested type
			if (typeAttributes.Length == 1)
			{
				var attribute = typeAttributes[0] as ExportImportDataAttribute;
				AddToPath(ref propertyPath, info.Name);
				AddToPath(ref fieldPath, attribute.Identifier);
				MapType(propertyPath, fieldPath, info.PropertyType);
				return;
			}
			//primitive type
			var attributes = info.GetCustomAttributes(attributeType, true);
			var atr = attributes[0] as ExportImportDataAttribute;
			AddToPath(ref propertyPath, info.Name);
			AddToPath(ref fieldPath, atr.Identifier);
			var field = new ExportImportField();
			// Name joins Identifiers, while PropertyPath joins property names. For example, nested
			// "S" with property "W" gives Name "S.W" and PropertyPath [Settings, Width].
			field.Name = fieldPath;
			field.PropertyPath = propertyPath.Split('.');
			field.PropertyType = info.PropertyType;
			field.DefaultValue = atr.DefaultValue;
			exportImportFields.Add(field);
			// Two fields resolving to the same Name make Dictionary.Add throw, which fails
			// building the map.
			exportImportFieldsByName.Add(field.Name, field);
		}

		private void AddToPath(ref string propertyPath, string newElement)
		{
			if (string.IsNullOrEmpty(propertyPath))
			{
				propertyPath = newElement;
				return;
			}
			propertyPath = propertyPath + "." + newElement;
		}

		private Dictionary<string, ExportImportField> exportImportFieldsByName = new Dictionary<string, ExportImportField>();
		private List<ExportImportField> exportImportFields = new List<ExportImportField>();
		public Dictionary<string, ExportImportField> ExportImportFieldsByName
		{
			get { return exportImportFieldsByName; }
		}
		public List<ExportImportField> ExportImportFields
		{
			get { return exportImportFields; }
		}
	}
}
