/*
 * Turns a bound value into display text for WPF bindings by joining Prefix, the value's text and
 * Suffix into a key. Without ResourceType, the key names an embedded manifest resource, which is
 * read in full from the calling, then executing, then entry assembly. With ResourceType, the key
 * names a static string property. ProvideValue returns this instance so it can be declared inline
 * in XAML, and ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;

namespace JalneTro.Shared.Helper
{
	/// <summary>
	/// A converter returning translations from resource files.
	/// It differentiates from TranslateExtension by allow filling all update controls by a global definition and not by resource per control.
	/// </summary>
	[ValueConversion(typeof(object), typeof(string))]
	public class TranslationConverter : MarkupExtension, IValueConverter
	{
		/// <summary>
		/// ResourceType. If not set, resource files will be searched in calling executing, entry assembly.
		/// </summary>
		public Type ResourceType { get; set; }

		public bool IncludeInternals { get; set; }
		public string Prefix { get; set; }
		public string Suffix { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return "";
			}

			// With Prefix "Status_", value 3 and no Suffix, the key is "Status_3".
			string key = Prefix + value.ToString() + Suffix;

			if (ResourceType == null)
			{
				string result = ExtractResourceString(key, Assembly.GetCallingAssembly());
				if (result == null)
				{
					result = ExtractResourceString(key, Assembly.GetExecutingAssembly());
				}

				if (result == null)
				{
					result = ExtractResourceString(key, Assembly.GetEntryAssembly());
				}

				if (result == null)
				{
					// When no assembly holds the resource, the key itself is shown. The property
					// lookup below falls back to the bare value instead.
					return key;
				}

				return result;
			}

			BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;
			if (IncludeInternals)
			{
				bindingFlags |= BindingFlags.NonPublic;
			}

			PropertyInfo pi = ResourceType.GetProperty(key, bindingFlags);
			// A missing property, or one whose type is not string, gives back the value's text
			// unchanged.
			if (pi == null || pi.PropertyType != typeof(string))
			{
				return value.ToString();
			}

			return pi.GetValue(null, null);
		}
		private string ExtractResourceString(string key, Assembly assembly)
		{
			Stream manifestResourceStream = null;
			StreamReader streamReader = null;
			string result = null;
			if (assembly == null)
			{
				return null;
			}
			try
			{
				manifestResourceStream = assembly.GetManifestResourceStream(key);
				if (manifestResourceStream != null)
				{
					streamReader = new StreamReader(manifestResourceStream);
					result = streamReader.ReadToEnd();
				}
			}
			finally
			{
				// Exceptions during cleanup are swallowed, including those from a reader that was
				// never created, so a missing resource yields null.
				try
				{
					manifestResourceStream.Close();
					manifestResourceStream.Dispose();
				}
				catch
				{
				}
				try
				{
					streamReader.Close();
					streamReader.Dispose();
				}
				catch
				{
				}
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
	}
}
