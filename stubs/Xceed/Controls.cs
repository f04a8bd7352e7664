// Stand-in for Xceed.Wpf.Toolkit's ColorPicker, WatermarkTextBox and AllowedSpecialValues, and its XAML namespace;
// nothing is rendered.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
	[System.Flags]
	public enum AllowedSpecialValues
	{
		None = 0,
		NaN = 1,
		PositiveInfinity = 2,
		NegativeInfinity = 4,
		AnyInfinity = PositiveInfinity | NegativeInfinity,
		Any = NaN | AnyInfinity
	}

	public class ColorPicker : Control
	{
	}

	public class WatermarkTextBox : TextBox
	{
		public object Watermark { get; set; }

		public DataTemplate WatermarkTemplate { get; set; }
	}
}
