/*
 * A user control that exposes a list source, a selected item and a header template as dependency
 * properties for binding. When a new ItemsSource arrives while nothing is selected, it selects the
 * first item of that source.
 */
using System.Collections;
using System.Windows;
using JalneTro.Shared.NetStandard.Collections.Extensions;
using JalneTro.UI.Components.Infrastructure;

namespace JalneTro.UI.Components.Shared
{
    /// <summary>
    /// Interaction logic for SwitchableDataSourceControl.xaml
    /// </summary>
    public partial class SwitchableDataSourceControl
    {
        /// <summary>
        /// A change of this property runs ItemsSourceChanged, which may set SelectedItem.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(SwitchableDataSourceControl),
                new PropertyMetadata(ItemsSourceChanged));

        /// <summary>
        /// Binds two-way by default, so the item chosen in ItemsSourceChanged flows back to a bound
        /// source property without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(SwitchableDataSourceControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, Test));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(DataTemplate), typeof(SwitchableDataSourceControl));

        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (SwitchableDataSourceControl) d;

            // A selection that already exists is kept when the source changes, even if the new
            // source does not contain it.
            if (control.SelectedItem == null)
            {
                control.SelectedItem = (e.NewValue as IEnumerable).First();
            }
        }

        private static void Test(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public SwitchableDataSourceControl()
        {
            InitializeComponent();
            // Applies the active theme to this control's own resources after the XAML has been
            // loaded.
            new JalneTroThemeHelper(Resources).ApplyActiveTheme();
        }

        [System.ComponentModel.Bindable(true)]
        public IEnumerable ItemsSource
        {
            get => (IEnumerable) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        [System.ComponentModel.Bindable(true)]
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        [System.ComponentModel.Bindable(true)]
        public DataTemplate Header
        {
            get => (DataTemplate) GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
    }
}
