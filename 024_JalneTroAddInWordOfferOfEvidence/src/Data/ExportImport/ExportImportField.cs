using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.Data.ExportImport
{
	public class ExportImportField
	{
		public string[] PropertyPath { get; set; }
		/// <summary>
		/// The full (nested) name of the field
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// The type of the data in the field
		/// </summary>
		public Type PropertyType { get; set; }
		/// <summary>
		/// The default value of the data in the field used as default value in sources (like choice lists)
		/// </summary>
		public object DefaultValue { get; set; }

		/// <summary>
		/// Throws InvalidCastException when DefaultValue's boxed type differs from T, for example a
		/// boxed int read as long.
		/// </summary>
		public T GetDefaultValue<T>()
		{
			if (DefaultValue == null)
				return default(T);
			return (T)DefaultValue;
		}

		/// <summary>
		/// Returns null on any failure, such as an unknown property or a null link in the path.
		/// This cannot be told apart from a real null value.
		/// </summary>
		public object GetValue(object instance)
		{
			try
			{
				var current = instance;
				foreach (var prop in PropertyPath)
				{
					current = current.GetType().GetProperty(prop).GetValue(current, null);
				}
				return current;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Walks every path segment but the last, then sets the last one. Failures are silently
		/// ignored.
		/// </summary>
		public void SetValue(object instance, object value)
		{
			try
			{
				var current = instance;
				for (int i = 0; i < PropertyPath.Length - 1; i++)
				{
					var prop = PropertyPath[i];
					current = current.GetType().GetProperty(prop).GetValue(current, null);
				}
				current.GetType().GetProperty(PropertyPath[PropertyPath.Length - 1]).SetValue(current, value, null);
			}
			catch
			{
			}
		}
	}
}
