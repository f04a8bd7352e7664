/*
 * Two WPF converters turn a count into a visual state: CountToNotesImageConverter picks one of two
 * note icons, and CountToBrushConverter picks grey or black. Each accepts an int or any
 * ICollection, either as a single binding or in a multi-binding where all counts are summed. A
 * count of zero gives the grey variant and any other count gives the normal one. Both converters
 * are one-way, and every ConvertBack throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.View
{
	[ValueConversion(typeof(ICollection), typeof(System.Windows.Media.ImageSource))]
	[ValueConversion(typeof(int), typeof(System.Windows.Media.ImageSource))]
	public class CountToNotesImageConverter : IValueConverter, IMultiValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var col = value as ICollection;
			// An int is used as is, a collection gives its Count, and null or any other type
			// counts as 0. For example, the string "5" is neither an int nor an ICollection, so it
			// yields the grey icon.
			var count = value is int intCount ? intCount : col == null ? 0 : col.Count;

			// Only exactly zero gives grey, so a negative int also falls through to the normal
			// icon.
			if (count == 0)
			{
				return SingletonProvider.NoteasAvailableIcon_Grey;
			}

			return SingletonProvider.NoteasAvailableIcon;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any two-way binding that writes back through this converter throws here.
			throw new NotSupportedException();
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			var count = 0;

			foreach (var item in values)
			{
				var col = item as ICollection;
				// Counts from all bound values are added together. For example, values [0, a list
				// of 2] give 2 and the normal icon.
				count += item is int intCount ? intCount : col == null ? 0 : col.Count;
			}

			if (count == 0)
			{
				return SingletonProvider.NoteasAvailableIcon_Grey;
			}

			return SingletonProvider.NoteasAvailableIcon;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	[ValueConversion(typeof(ICollection), typeof(System.Windows.Media.Brush))]
	[ValueConversion(typeof(int), typeof(System.Windows.Media.Brush))]
	public class CountToBrushConverter : IValueConverter, System.Windows.Data.IMultiValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var col = value as ICollection;
			var count = value is int intCount ? intCount : col == null ? 0 : col.Count;

			if (count == 0)
			{
				return CountToBrushConverter.Grey;
			}

			return CountToBrushConverter.Black;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Both brushes are static, so every binding shares the same two instances. Grey is RGB
		/// 128, 128, 128.
		/// </summary>
		private static System.Windows.Media.Brush Grey = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(128, 128, 128));
		private static System.Windows.Media.Brush Black = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			var count = 0;

			foreach (var item in values)
			{
				var col = item as ICollection;
				count += item is int intCount ? intCount : col == null ? 0 : col.Count;
			}

			if (count == 0)
			{
				return CountToBrushConverter.Grey;
			}

			return CountToBrushConverter.Black;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
