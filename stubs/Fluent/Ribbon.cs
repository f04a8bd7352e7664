// Stand-in for Fluent.Ribbon, which no registry serves: Ribbon, RibbonTabControl, RibbonTabItem, RibbonGroupBox.
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
    /// <summary>
    /// The ribbon: its tabs sit in a <see cref="RibbonTabControl"/> whose selection is the ribbon's selected tab;
    /// the menu (backstage) and the toolbar items are its logical children.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class Ribbon : Control
    {
        public static readonly DependencyProperty SelectedTabItemProperty = DependencyProperty.Register(nameof(SelectedTabItem), typeof(RibbonTabItem), typeof(Ribbon),
            new PropertyMetadata(null, (d, e) => ((Ribbon)d).tabControl.SelectedItem = e.NewValue));

        public static readonly DependencyProperty SelectedTabIndexProperty = DependencyProperty.Register(nameof(SelectedTabIndex), typeof(int), typeof(Ribbon),
            new PropertyMetadata(-1, (d, e) => ((Ribbon)d).tabControl.SelectedIndex = (int)e.NewValue));

        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register(nameof(IsMinimized), typeof(bool), typeof(Ribbon),
            new PropertyMetadata(false, (d, e) => ((Ribbon)d).IsMinimizedChanged?.Invoke(d, e)));

        public static readonly DependencyProperty IsKeyTipHandlingEnabledProperty = DependencyProperty.Register(nameof(IsKeyTipHandlingEnabled), typeof(bool), typeof(Ribbon),
            new PropertyMetadata(true));

        public static readonly DependencyProperty MenuProperty = DependencyProperty.Register(nameof(Menu), typeof(UIElement), typeof(Ribbon),
            new PropertyMetadata(null, (d, e) =>
            {
                var ribbon = (Ribbon)d;
                ribbon.RemoveLogicalChild(e.OldValue);
                ribbon.AddLogicalChild(e.NewValue);
            }));

        private readonly RibbonTabControl tabControl = new RibbonTabControl();
        private readonly StackPanel toolBar = new StackPanel { Orientation = Orientation.Horizontal };

        public Ribbon()
        {
            AddLogicalChild(tabControl);
            AddLogicalChild(toolBar);
            Tabs.MirrorTo(tabControl.Items);
            ToolBarItems.MirrorTo(toolBar.Children);
            tabControl.SelectionChanged += (sender, e) =>
            {
                if (e.OriginalSource == tabControl)
                {
                    SelectedTabItem = tabControl.SelectedItem as RibbonTabItem;
                    SelectedTabIndex = tabControl.SelectedIndex;
                }
            };
        }

        /// <summary>Raised when <see cref="IsMinimized"/> changes.</summary>
        public event DependencyPropertyChangedEventHandler IsMinimizedChanged;

        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();

        public ObservableCollection<UIElement> ToolBarItems { get; } = new ObservableCollection<UIElement>();

        public RibbonTabItem SelectedTabItem
        {
            get => (RibbonTabItem)GetValue(SelectedTabItemProperty);
            set => SetValue(SelectedTabItemProperty, value);
        }

        public int SelectedTabIndex
        {
            get => (int)GetValue(SelectedTabIndexProperty);
            set => SetValue(SelectedTabIndexProperty, value);
        }

        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty);
            set => SetValue(IsMinimizedProperty, value);
        }

        public bool IsKeyTipHandlingEnabled
        {
            get => (bool)GetValue(IsKeyTipHandlingEnabledProperty);
            set => SetValue(IsKeyTipHandlingEnabledProperty, value);
        }

        /// <summary>The application menu, usually a <see cref="Backstage"/>.</summary>
        public UIElement Menu
        {
            get => (UIElement)GetValue(MenuProperty);
            set => SetValue(MenuProperty, value);
        }

        protected override IEnumerator LogicalChildren => new object[] { tabControl, toolBar, Menu }.Where(c => c != null).GetEnumerator();
    }

    /// <summary>The tab control inside a <see cref="Ribbon"/>; the logical parent of its tabs.</summary>
    public class RibbonTabControl : TabControl
    {
    }

    /// <summary>A ribbon tab; its groups are the tab's content.</summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : TabItem
    {
        public RibbonTabItem()
        {
            var groupsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            Content = groupsPanel;
            Groups.MirrorTo(groupsPanel.Children);
        }

        public ObservableCollection<RibbonGroupBox> Groups { get; } = new ObservableCollection<RibbonGroupBox>();
    }

    /// <summary>A titled group of ribbon controls.</summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
    }
}
