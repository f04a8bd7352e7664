// Stand-in for Fluent.Ribbon, which no registry serves: RibbonWindow, Backstage, BackstageTabControl, BackstageTabItem.
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
    /// <summary>The window that hosts a ribbon.</summary>
    public class RibbonWindow : Window
    {
    }

    /// <summary>The ribbon's file menu: a titled page that the ribbon shows in place of its tabs while it is open.</summary>
    public class Backstage : HeaderedContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Backstage),
            new PropertyMetadata(false, (d, e) => ((Backstage)d).IsOpenChanged?.Invoke(d, e)));

        /// <summary>Raised when <see cref="IsOpen"/> changes.</summary>
        public event DependencyPropertyChangedEventHandler IsOpenChanged;

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }
    }

    /// <summary>The pages of a <see cref="Backstage"/>.</summary>
    public class BackstageTabControl : TabControl
    {
        public static readonly DependencyProperty IsBackButtonVisibleProperty = DependencyProperty.Register(nameof(IsBackButtonVisible), typeof(bool), typeof(BackstageTabControl),
            new PropertyMetadata(true));

        public bool IsBackButtonVisible
        {
            get => (bool)GetValue(IsBackButtonVisibleProperty);
            set => SetValue(IsBackButtonVisibleProperty, value);
        }
    }

    public class BackstageTabItem : TabItem
    {
    }
}
