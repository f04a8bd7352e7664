using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using JalneTro.DocumentParameter.Designer.Controls;
using JalneTro.DocumentParameter.Designer.Helpers;
using JalneTro.DocumentParameter.Designer.Icons;
using JalneTro.DocumentParameter.Designer.ViewModels;

namespace JalneTro.DocumentParameter.Designer.Views
{
    using View = ViewComponents.View;

    /// <summary>
    /// The tab of one view in the designer. Its content (the window's "DesignerViewer" resource) holds
    /// the grid of the view's rows and the panel of its buttons; the header names the view and adds rows
    /// and buttons or deletes the view.
    /// </summary>
    public class DesignerViewTabItem : TabItem
    {
        private bool main;

        public event DeleteViewHandler OnViewDelete;
        public event ViewGotFocusHandler OnViewGotFocus;
        public event ViewItemChangeHandler ItemChanged;
        public event SelectedControlChangeHandler SelectedControlChanged;
        public event SelectedControlChangeHandler SelectedRowChanged;

        public DesignerViewItemViewModel ViewModel { get; private set; }

        public Grid DesignerGrid { get; private set; }

        public StackPanel ButtonsPanel { get; private set; }

        /// <summary>
        /// The main view is the one the dialog opens with.
        /// </summary>
        public bool Main
        {
            get => main;
            set
            {
                main = value;
                ViewModel?.SetMain(value);
            }
        }

        /// <summary>
        /// Replaces the rows and buttons by those of <paramref name="view"/>, in a grid of
        /// <paramref name="columns"/> columns.
        /// </summary>
        public void InitializeView(View view, int columns)
        {
            ViewModel.Clear();
            DesignerGrid.ColumnDefinitions.Clear();
            for (var i = 0; i < columns; i++)
            {
                DesignerGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            ViewModel.ViewName = view.Label ?? view.Id;
            for (var y = 0; y < view.Rows.Count; y++)
            {
                ViewModel.AddRow(y, view.Rows[y]);
                var x = 0;
                foreach (var control in view.Rows[y].Controls)
                {
                    x += control.ColumnOffset;
                    ViewModel.Add(control, ViewModel.Get(y, x), false);
                    x += Math.Max(control.ColumnSpan, 1);
                }
            }

            foreach (var button in view.Buttons)
            {
                ViewModel.AddButton(button, ButtonsPanel.Children.Count);
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (!(newContent is Panel panel))
            {
                return;
            }

            DesignerGrid = panel.Children.OfType<Grid>().First();
            ButtonsPanel = panel.Children.OfType<StackPanel>().First();
            ViewModel = new DesignerViewItemViewModel(DesignerGrid, ButtonsPanel, Main);
            ViewModel.ItemChanged += (view, populateHistory) => ItemChanged?.Invoke(this, populateHistory);
            ViewModel.SelectedControlChanged += (control, view) => SelectedControlChanged?.Invoke(control, this);

            DesignerGrid.PreviewMouseLeftButtonDown += DesignerGridOnPreviewMouseLeftButtonDown;
            DesignerGrid.Drop += DesignerGridOnDrop;
            ButtonsPanel.PreviewMouseLeftButtonDown += DesignerGridOnPreviewMouseLeftButtonDown;

            var name = new TextBox { MinWidth = 60 };
            name.SetBinding(TextBox.TextProperty, new Binding(nameof(ViewModel.ViewName)) { Source = ViewModel });
            var addRow = new AddIcon();
            addRow.Click += (sender, args) => ViewModel.AddRow(ViewModel.Rows.Count);
            var addButton = new ButtonIcon();
            addButton.Click += (sender, args) => ViewModel.Select(ViewModel.AddButton(ButtonsPanel.Children.Count));
            var delete = new DeleteIcon();
            delete.Click += (sender, args) => OnViewDelete?.Invoke(this);
            Header = new StackPanel { Orientation = Orientation.Horizontal, Children = { name, addRow, addButton, delete } };
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            OnViewGotFocus?.Invoke(this);
        }

        /// <summary>
        /// A click on a placed element selects it and lets it be dragged to an empty cell; a click on an
        /// empty cell selects its row.
        /// </summary>
        private void DesignerGridOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = FindDesignElement(e.OriginalSource as DependencyObject);
            if (element == null)
            {
                return;
            }

            if (element.IsEmpty)
            {
                ViewModel.Unselect();
                SelectedRowChanged?.Invoke(ViewModel.Rows[Grid.GetRow(element)], this);
                return;
            }

            ViewModel.Select(element);
            DragDrop.DoDragDrop(element, element, DragDropEffects.Move);
        }

        /// <summary>
        /// A toolbox entry (its type name) dropped on an empty cell is placed there; a dragged element is
        /// moved there.
        /// </summary>
        private void DesignerGridOnDrop(object sender, DragEventArgs e)
        {
            var destination = FindDesignElement(e.OriginalSource as DependencyObject);
            if (destination == null || !destination.IsEmpty)
            {
                return;
            }

            if (e.Data.GetData(typeof(string)) is string elementType)
            {
                ViewModel.Add(elementType, destination);
            }
            else if (e.Data.GetData(typeof(DesignElement)) is DesignElement source && source.Parent == DesignerGrid)
            {
                ViewModel.Move(destination);
            }
        }

        private static DesignElement FindDesignElement(DependencyObject source)
        {
            while (source != null && !(source is DesignElement))
            {
                source = source is Visual ? VisualTreeHelper.GetParent(source) : LogicalTreeHelper.GetParent(source);
            }

            return source as DesignElement;
        }
    }
}
