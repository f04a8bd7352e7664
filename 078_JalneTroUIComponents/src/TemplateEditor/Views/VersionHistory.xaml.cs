/*
 * Version-history control that applies the active theme and exposes four dependency properties, an
 * accent brush, a fade duration, an item source and a selected item, for its markup and host to
 * bind. Its context-menu handler passes data to the menu, which cannot reach it through the tree
 * on its own.
 */
using JalneTro.UI.Components.Infrastructure;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalneTro.UI.Components.TemplateEditor.Views
{
    /// <summary>
    /// Interaction logic for VersionHistory.xaml
    /// </summary>
    public partial class VersionHistory : UserControl
    {
        /// <summary>
        /// The four properties are registered without metadata, so they have no change callbacks,
        /// and a two-way binding must be requested explicitly in the markup.
        /// </summary>
        public static readonly DependencyProperty AccentBrushProperty = DependencyProperty.Register("AccentBrush", typeof(Brush), typeof(VersionHistory));
        public static readonly DependencyProperty FadeDurationProperty = DependencyProperty.Register("FadeDuration", typeof(Duration), typeof(VersionHistory));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable<object>), typeof(VersionHistory));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(VersionHistory));

        public VersionHistory()
        {
            this.InitializeComponent();

            JalneTroThemeHelper themeHelper = new JalneTroThemeHelper(Resources);
            themeHelper.ApplyActiveTheme();
        }

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue; bindings and styles write the
        /// value store directly, so logic added inside a wrapper would be bypassed.
        /// </summary>
        public Brush AccentBrush
        {
            get
            {
                return (Brush)GetValue(AccentBrushProperty);
            }
            set
            {
                SetValue(AccentBrushProperty, value);
            }
        }

        public Duration FadeDuration
        {
            get
            {
                return (Duration)GetValue(FadeDurationProperty);
            }
            set
            {
                SetValue(FadeDurationProperty, value);
            }
        }

        public IEnumerable<object> ItemsSource
        {
            get
            {
                return (IEnumerable<object>)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public object SelectedItem
        {
            get
            {
                return GetValue(SelectedItemProperty);
            }
            set
            {
                SetValue(SelectedItemProperty, value);
            }
        }

        /// <summary>
        /// A context menu opens in its own popup and does not inherit DataContext, so the handler
        /// copies the clicked element's context to the menu and puts this control's DataContext
        /// into its Tag. Menu items can then reach both the clicked item and this control's data
        /// context.
        /// </summary>
        private void ContentControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            (sender as Control).ContextMenu.DataContext = (sender as Control).DataContext;

            (sender as Control).ContextMenu.Tag = this.DataContext;
        }
    }
}
