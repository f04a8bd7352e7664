// Stand-in for Fluent.Ribbon, which no registry serves: Ribbon, RibbonTabControl, RibbonTabItem, RibbonGroupBox, drawn in their plainest form.
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Fluent
{
    /// <summary>
    /// The ribbon: its tabs sit in a <see cref="RibbonTabControl"/> whose selection is the ribbon's selected tab;
    /// the menu (backstage) and the toolbar items are its logical children. It draws a bar with a button that opens a
    /// <see cref="Backstage"/> menu and the toolbar items, and below it the tabs, or the open backstage in their place.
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
                if (e.OldValue is Backstage oldBackstage)
                {
                    oldBackstage.IsOpenChanged -= ribbon.OnBackstageIsOpenChanged;
                }

                if (e.NewValue is Backstage backstage)
                {
                    backstage.IsOpenChanged += ribbon.OnBackstageIsOpenChanged;
                }

                ribbon.menuButton.Visibility = e.NewValue is Backstage ? Visibility.Visible : Visibility.Collapsed;
                ribbon.menuPresenter.Content = e.NewValue;
                ribbon.OnBackstageIsOpenChanged(d, e);
            }));

        private readonly RibbonTabControl tabControl = new RibbonTabControl();
        private readonly StackPanel toolBar = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly System.Windows.Controls.Button menuButton = new System.Windows.Controls.Button { Visibility = Visibility.Collapsed };
        private readonly ContentPresenter menuPresenter = new ContentPresenter { Visibility = Visibility.Collapsed };
        private readonly ContentPresenter tabPresenter = new ContentPresenter();
        private readonly StackPanel root = new StackPanel();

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

            // The elements are shown through presenters, which leave them the ribbon's logical children.
            menuButton.SetBinding(ContentControl.ContentProperty, new Binding("Menu.Header") { Source = this });
            menuButton.Click += (sender, e) =>
            {
                // Once open, the button is the backstage's back button, which its tab control can hide.
                if (Menu is Backstage backstage && !(backstage.IsOpen && backstage.Content is BackstageTabControl tabs && !tabs.IsBackButtonVisible))
                {
                    backstage.IsOpen = !backstage.IsOpen;
                }
            };
            tabPresenter.Content = tabControl;
            var bar = new DockPanel();
            bar.Children.Add(menuButton);
            bar.Children.Add(new ContentPresenter { Content = toolBar, HorizontalAlignment = HorizontalAlignment.Right });
            root.Children.Add(bar);
            root.Children.Add(tabPresenter);
            root.Children.Add(menuPresenter);
            AddVisualChild(root);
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

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => root;

        /// <summary>An open backstage takes the place of the tabs.</summary>
        private void OnBackstageIsOpenChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isOpen = (Menu as Backstage)?.IsOpen == true;
            menuPresenter.Visibility = isOpen ? Visibility.Visible : Visibility.Collapsed;
            tabPresenter.Visibility = isOpen ? Visibility.Collapsed : Visibility.Visible;
        }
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

    /// <summary>A titled group of ribbon controls: its header above its items.</summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
        public RibbonGroupBox()
        {
            Template = CreateHeaderedItemsTemplate();
        }

        /// <summary>The plain look of a header above its items.</summary>
        internal static ControlTemplate CreateHeaderedItemsTemplate()
        {
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderedItemsControl.HeaderProperty));
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.AppendChild(header);
            panel.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            return new ControlTemplate(typeof(HeaderedItemsControl)) { VisualTree = panel };
        }
    }
}
