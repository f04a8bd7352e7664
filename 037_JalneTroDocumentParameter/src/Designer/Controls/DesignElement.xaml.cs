/*
 * Represents one designer grid cell that may host a BaseControl. SetControl binds the control as
 * DataContext, loads its properties, subscribes to its ParameterPropertyChanged and RemoveElement
 * events, and draws its designer element into Placeholder. Clear reverses all of this. Parameter
 * changes rebuild the drawing. A removal request empties the cell and makes it accept drops again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.DocumentParameter.ViewComponents.Controls;

namespace JalneTro.DocumentParameter.Designer.Controls
{
    /// <summary>
    /// Interaction logic for DesignElement.xaml
    /// </summary>
    public partial class DesignElement : UserControl
    {
        /// <summary>
        /// A new value is generated for each instance.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();
        public BaseControl Control { get; private set; }


        /// <summary>
        /// True until SetControl is called, and again after Clear.
        /// </summary>
        public bool IsEmpty => Control == null;

        public DesignElement()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the control without selecting it.
        /// </summary>
        public DesignElement(BaseControl control) : this() => SetControl(control, select: false);

        /// <summary>
        /// Positions an empty cell in the grid. A control is supplied later through SetControl.
        /// </summary>
        public DesignElement(int column, int row) : this()
        {
            Grid.SetColumn(this, column);
            Grid.SetRow(this, row);
        }

        /// <summary>
        /// Clears this display element.
        /// </summary>
        public void Clear()
        {
            // Restores the Stretch alignment that BuildRepresentation replaces with Top.
            Placeholder.VerticalAlignment = VerticalAlignment.Stretch;
            Placeholder.Children.Clear();

            // Unselects and unsubscribes before dropping the reference, so the old control no
            // longer rebuilds or clears this cell.
            Control?.Unselect();
            if (Control != null)
            {
                Control.ParameterPropertyChanged -= ElementOnParameterPropertyChanged;
                Control.RemoveElement -= ControlOnRemoveElement;
            }
            Control = null;


            DataContext = null;
        }

        /// <summary>
        /// Enable dropping on this designElement.
        /// </summary>
        public void EnableDrop()
        {
            Placeholder.AllowDrop = true;
        }

        /// <summary>
        /// Disable droping on this designElement.
        /// </summary>
        public void DisableDrop()
        {
            Placeholder.AllowDrop = false;
        }

        /// <summary>
        /// Sets control and manipulate display representation of that control.
        /// </summary>
        /// <param name="control">Control</param>
        public void SetControl(BaseControl control, bool select = true)
        {
            // The control must not be null, because it is dereferenced right after being stored.
            Control = control;

            DataContext = Control;
            Control.LoadDesignerElementProperties(null);
            Control.ParameterPropertyChanged += ElementOnParameterPropertyChanged;
            Control.RemoveElement += ControlOnRemoveElement;

            BuildRepresentation();

            if (select)
            {
                Control?.Select();
            }
        }

        /// <summary>
        /// Is called when element requests removal.
        /// </summary>
        private void ControlOnRemoveElement(DocumentParameterElement element)
        {
            // Any non-null element empties this cell and re-enables dropping on it.
            if (element == null)
            {
                return;
            }

            Clear();
            EnableDrop();
        }

        /// <summary>
        /// Is called when a parameter of control has changed.
        /// </summary>
        private void ElementOnParameterPropertyChanged(object sender, string name, object value)
        {
            // Ignores changes raised by any sender other than the current control.
            if (sender == Control)
            {
                BuildRepresentation();
            }
        }

        /// <summary>
        /// Builds representation of control
        /// </summary>
        private void BuildRepresentation()
        {
            // Only a positive span is applied. Zero or a negative span leaves the cell's current
            // span unchanged.
            if (Control.ColumnSpan > 0)
            {
                SetValue(Grid.ColumnSpanProperty, Control.ColumnSpan);
            }

            UIElement element;
            try
            {
                // If building throws, the ErrorPlaceholderElement resource is shown in its place.
                element = Control.BuildDesignerUIElement();

                // Hidden controls are still drawn, faded to 0.2 opacity and forced visible, so
                // they remain present in the designer.
                if (Control.IsVisible == false)
                {
                    element.Opacity = 0.2;
                    element.Visibility = Visibility.Visible;
                }
            }
            catch (Exception)
            {
                element =
                    (UIElement) Resources["ErrorPlaceholderElement"];
            }

            // Disabled so that the preview does not take input.
            element.IsEnabled = false;
            Placeholder.Children.Clear();
            Placeholder.Children.Add(element);
            Placeholder.VerticalAlignment = VerticalAlignment.Top;
        }

        /// <summary>
        /// Does nothing when the cell is empty.
        /// </summary>
        public void Select()
        {
            Control?.Select();
        }

        public void Unselect()
        {
            Control?.Unselect();
        }
    }
}
