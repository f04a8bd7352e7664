// Stand-in for Xceed.Wpf.Toolkit's CheckComboBox: its Text follows SelectedValue; nothing is rendered.
using System.Windows;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
	public class CheckComboBox : Selector
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			nameof(Text), typeof(string), typeof(CheckComboBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		protected override void OnSelectedValueChanged(string oldValue, string newValue)
		{
			base.OnSelectedValueChanged(oldValue, newValue);
			Text = newValue;
		}
	}
}
