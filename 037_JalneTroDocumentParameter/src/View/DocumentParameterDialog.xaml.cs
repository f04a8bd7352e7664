/*
 * Builds a WPF dialog at run time from a CustomContentSection. Each visible data node and node
 * group becomes a control, placed in a grid by its Row and Column, with an optional label in
 * column 0. Assigning CustomContentSection runs Init, which rebuilds the rows, sizes the window
 * from the row count or the section's explicit sizes, and focuses a focusable control near the top
 * left. Validation text boxes report their validity into a shared error list, which enables or
 * disables the OK button. OK copies each control's value back into the node or group held in its
 * Tag, then closes with a true dialog result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JalneTro.DocumentParameter.Controls;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;

namespace JalneTro.DocumentParameter.View
{
    /// <summary>
    /// Interaction logic for DocumentParameterDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class DocumentParameterDialog : Window
    {
        /// <summary>
        /// Fixed height added on top of the summed row heights when the section gives no explicit
        /// window height.
        /// </summary>
        private const int WindowHeight = 102;
        private const int DefaultWindowWidth = 720;
        /// <summary>
        /// Validation text boxes that are currently invalid. The list is used as a set, and the OK
        /// button is enabled only while it is empty.
        /// </summary>
        private List<ValidationTextBox> validationErrorList;
        private CustomContentSection customContentSection;

        public DocumentParameterDialog()
        {

            this.InitializeComponent();

            validationErrorList = new List<ValidationTextBox>();

            this.Loaded += OnLoaded;
        }

        /// <summary>
        /// True when no node and no group is visible, including when both collections are empty,
        /// because All is true on an empty sequence.
        /// </summary>
        public bool AllNodesInvisible { get; private set; }

        public CustomContentSection CustomContentSection
        {
            get => customContentSection;
            // Clears the grid before storing the new section. Assigning null therefore leaves an
            // empty grid and skips Init, which would otherwise dereference the section.
            set
            {
                this.dynamicGrid.Children.Clear();
                customContentSection = value;

                if (customContentSection != null)
                {
                    this.Init();
                }
            }
        }

        /// <summary>
        /// Margin shared by every generated label and control. Its top and bottom (3 + 3 = 6) are
        /// also added into row and window heights.
        /// </summary>
        private readonly Thickness controlMargin = new Thickness(3, 3, 3, 3);

        public void Init()
        {
            // Children and row definitions are cleared so that a repeated call rebuilds the layout
            // instead of stacking onto the old one.
            this.dynamicGrid.Children.Clear();
            this.dynamicGrid.RowDefinitions.Clear();

            this.AllNodesInvisible = CustomContentSection.DataNodes.All(t => !t.Visible) && CustomContentSection.DataNodeGroups.All(t => !t.Visible);

            var maxRow = 0;

            // The Count check guards Max, which throws on an empty sequence. maxRow stays 0 when
            // nothing is visible.
            if (CustomContentSection.DataNodes.Count(t => t.Visible) > 0)
            {
                if (CustomContentSection.DataNodes.Where(t => t.Visible).Max(t => t.Row) > maxRow)
                {
                    maxRow = CustomContentSection.DataNodes.Where(t => t.Visible).Max(t => t.Row);
                }
            }

            if (CustomContentSection.DataNodeGroups.Count(t => t.Visible) > 0)
            {
                if (CustomContentSection.DataNodeGroups.Where(t => t.Visible).Max(t => t.Row) > maxRow)
                {
                    maxRow = CustomContentSection.DataNodeGroups.Where(t => t.Visible).Max(t => t.Row);
                }
            }

            // With nothing visible, SaveData runs and the method returns before any row is created
            // or any window size is set.
            if (AllNodesInvisible)
            {
                this.SaveData();
                return;
            }

            double totalMargin = 0;
            // One row is created for every index from 0 through maxRow, even when no node uses
            // that row. Each row starts at the standard RowHeight.
            for (var i = 0; i <= maxRow; i++)
            {
                var rowDef = new RowDefinition()
                {
                    Height = new GridLength(DataNodeExtensions.RowHeight)
                };
                this.dynamicGrid.RowDefinitions.Add(rowDef);
                // Copies the loop index so the filtering lambdas read a fixed row number.
                var rowNum = i;
                if (
                    CustomContentSection.DataNodes.Count(t => t.Row == rowNum && t.Visible) > 0)
                {
                    foreach (var controls in this.CreateControls(
                        CustomContentSection.DataNodes.Where(t =>
                                t.Row == rowNum && t.Visible)
                            .OrderBy(x => x.Column)))
                    {
                        //Hack: Workaround to support multiline.
                        if (controls is Control ctrl)
                        {
                            var tn = ctrl.Tag as TextNode;
                            // A control taller than one row, tagged with a TextNode, makes the row
                            // grow. With MultilineRows = 3, the row becomes 3 × RowHeight + 6, and
                            // totalMargin grows by 2 × RowHeight + 6 so the window height covers
                            // the extra space.
                            if (ctrl.Height > DataNodeExtensions.RowHeight && tn != null)
                            {
                                rowDef.Height = new GridLength(DataNodeExtensions.RowHeight * tn.MultilineRows + controlMargin.Top + controlMargin.Bottom);
                                totalMargin += DataNodeExtensions.RowHeight * (tn.MultilineRows - 1) + controlMargin.Top + controlMargin.Bottom;
                            }

                            if (tn != null)
                            {
                                if (ctrl is ValidationTextBox tb)
                                {
                                    // Seeds the error list with the text box's initial validity,
                                    // so the OK button starts disabled if a prefilled value is
                                    // already invalid.
                                    this.UpdateValidation(tb, tb.IsValid);
                                }
                            }

                            this.dynamicGrid.Children.Add(ctrl);
                        }
                    }
                }

                if (CustomContentSection.DataNodeGroups.Count(t => t.Row == rowNum && t.Visible) > 0)
                {
                    foreach (var controls in this.CreateControls(
                        CustomContentSection.DataNodeGroups.Where(t =>
                                t.Row == rowNum && t.Visible)
                            .OrderBy(x => x.Column)))
                    {
                        //Hack: Workaround to support multiline.
                        if (controls is Control ctrl)
                        {
                            // Groups get the same multiline row growth, but no initial validation
                            // seeding.
                            if (ctrl.Height > DataNodeExtensions.RowHeight)
                            {
                                var tn = ctrl.Tag as TextNode;
                                if (tn != null)
                                {
                                    rowDef.Height = new GridLength(DataNodeExtensions.RowHeight * tn.MultilineRows + controlMargin.Top + controlMargin.Bottom);
                                    totalMargin += DataNodeExtensions.RowHeight * (tn.MultilineRows - 1) + controlMargin.Top + controlMargin.Bottom;
                                }
                            }

                            this.dynamicGrid.Children.Add(ctrl);
                        }
                    }
                }
            }

            // A zero width in the section means the default of 720.
            this.Width = CustomContentSection.WindowWidth != 0
                                ? CustomContentSection.WindowWidth
                                : DefaultWindowWidth;

            // Worked height with maxRow = 2, no multiline rows and no explicit height: 3 ×
            // RowHeight + 0 + 6 + 102.
            this.Height = CustomContentSection.WindowHeight != 0
                              ? CustomContentSection.WindowHeight
                              : (maxRow + 1) * DataNodeExtensions.RowHeight + totalMargin + controlMargin.Top + controlMargin.Bottom + WindowHeight;
            this.MinWidth = CustomContentSection.MinWindowWidth;
            // A zero maximum means unbounded. The minimum width is passed through unchanged.
            this.MaxWidth = CustomContentSection.MaxWindowWidth != 0
                                ? CustomContentSection.MaxWindowWidth
                                : double.PositiveInfinity;

            this.MinHeight = CustomContentSection.MinWindowHeight;
            this.MaxHeight = CustomContentSection.MaxWindowHeight != 0
                                 ? CustomContentSection.MaxWindowHeight
                                 : double.PositiveInfinity;

            var controlToFocus = default(Control);
            // Starts at the row and column counts so that any placed control can be smaller. A
            // control replaces the current pick only if both its row and its column are strictly
            // smaller. With no column definitions, no control qualifies and nothing is focused.
            var minRow = this.dynamicGrid.RowDefinitions.Count;
            var minColumn = this.dynamicGrid.ColumnDefinitions.Count;
            foreach (var control in this.dynamicGrid.Children)
            {
                if (control is Control auiControl)
                {
                    if (auiControl.Focusable)
                    {
                        var row = Grid.GetRow(auiControl);
                        var column = Grid.GetColumn(auiControl);
                        if (row < minRow && column < minColumn)
                        {
                            minRow = row;
                            minColumn = column;
                            controlToFocus = auiControl;
                        }
                    }
                }
            }

            controlToFocus?.Focus();
        }

        /// <summary>
        /// Builds the controls for one row of nodes, already ordered by column. It returns the
        /// labels and the controls together, so the caller adds both to the grid.
        /// </summary>
        private IEnumerable<UIElement> CreateControls(IEnumerable<CustomDataNode> dataNodes)
        {
            List<UIElement> result = new List<UIElement>();

            List<CustomDataNode> nodes = dataNodes.ToList();
            foreach (var dataNode in nodes)
            {
                // Check box nodes never get a separate label. Other nodes get one only when they
                // sit in column 1 and have a non-blank label.
                if (!(dataNode is CheckBoxNode))
                {
                    if (dataNode.Column == 1)
                    {
                        if (!string.IsNullOrWhiteSpace(dataNode.Label))
                        {
                            var labelControl = new Label
                            {
                                Margin = controlMargin,
                                Content = dataNode.Label,
                                Tag = dataNode,
                                Focusable = false
                            };

                            Grid.SetRow(labelControl, dataNode.Row);
                            Grid.SetColumn(labelControl, 0);
                            labelControl.VerticalAlignment = VerticalAlignment.Center;
                            labelControl.VerticalContentAlignment = VerticalAlignment.Center;
                            result.Add(labelControl);
                        }
                    }
                }

                // The node creates its own control, receiving the dialog, the margin, its position
                // and the grid's column count.
                var control = dataNode.CreateControl(this, controlMargin, dataNode.Row, dataNode.Column, this.dynamicGrid.ColumnDefinitions.Count);

                Grid.SetRow(control, dataNode.Row);
                Grid.SetColumn(control, dataNode.Column);
                // A column span below 1 is treated as 1.
                Grid.SetColumnSpan(control, dataNode.ColumnSpan < 1 ? 1 : dataNode.ColumnSpan);

                control.ToolTip = dataNode.Tooltip.NullIfWhiteSpace();
                control.VerticalAlignment = VerticalAlignment.Center;
                control.VerticalContentAlignment = VerticalAlignment.Center;
                // Every generated control selects all of its text on focus if it is a text box.
                control.GotFocus += this.ControlOnGotFocus;

                if (control is ValidationTextBox ctrl)
                {
                    // This event reports validity as a bool, which feeds the shared error list.
                    ctrl.TextChanged += this.ControlValidChanged;
                }

                result.Add(control);
            }

            // If any node in this row is a multiline TextNode, every control and label in the row
            // is top-aligned, so the labels line up with the first text line.
            if (nodes.Any(t => t is TextNode && ((TextNode)t).Multiline))
            {
                foreach (var control in result.Cast<Control>())
                {
                    control.VerticalAlignment = VerticalAlignment.Top;
                    control.VerticalContentAlignment = VerticalAlignment.Top;
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps the error list and the OK button in step with each validity change.
        /// </summary>
        private void ControlValidChanged(object sender, bool valid)
        {
            if (sender is ValidationTextBox txt)
            {
                this.UpdateValidation(txt, valid);
            }
        }

        private void ControlOnGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (sender is TextBoxBase textBox)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// Group counterpart of the node overload. Any group in column 1 with a label gets one, and
        /// no tooltip, focus or validation handlers are attached.
        /// </summary>
        private IEnumerable<UIElement> CreateControls(IEnumerable<CustomDataNodeGroup> dataNodeGroups)
        {
            List<UIElement> result = new List<UIElement>();

            foreach (var dataNode in dataNodeGroups)
            {
                if (dataNode.Column == 1)
                {
                    if (!string.IsNullOrWhiteSpace(dataNode.Label))
                    {
                        var labelControl = new Label
                        {
                            Margin = controlMargin,
                            Content = dataNode.Label,
                            Tag = dataNode,
                            Focusable = false
                        };

                        Grid.SetRow(labelControl, dataNode.Row);
                        Grid.SetColumn(labelControl, 0);
                        labelControl.VerticalAlignment = VerticalAlignment.Center;
                        labelControl.VerticalContentAlignment = VerticalAlignment.Center;
                        result.Add(labelControl);
                    }
                }

                var control = dataNode.CreateControl( controlMargin, dataNode.Row, dataNode.Column, this.dynamicGrid.ColumnDefinitions.Count);

                Grid.SetRow(control, dataNode.Row);
                Grid.SetColumn(control, dataNode.Column);
                Grid.SetColumnSpan(control, dataNode.ColumnSpan < 1 ? 1 : dataNode.ColumnSpan);

                control.VerticalAlignment = VerticalAlignment.Center;
                control.VerticalContentAlignment = VerticalAlignment.Center;

                result.Add(control);
            }

            return result;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // Values are written back before DialogResult is set, because setting it closes a
            // modally shown window.
            this.SaveData();
            this.DialogResult = true;
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Writes back from every grid control whose Tag holds a node or a group. The Tag is set to
        /// the node or group when the control is created.
        /// </summary>
        private void SaveData()
        {
            foreach (var control in this.dynamicGrid.Children)
            {
                if (control is Control ctrl)
                {
                    if (ctrl.Tag is CustomDataNode node)
                    {
                        node.AssignFromControl(ctrl);
                    }

                    if (ctrl.Tag is CustomDataNodeGroup nodeGroup)
                    {
                        nodeGroup.AssignFromControl(ctrl);
                    }
                }
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Setting Topmost to true and then back to its previous value brings the window above
            // others once, without changing its setting.
            var topmost = this.Topmost;
            this.Topmost = true;
            this.Topmost = topmost;
        }

        /// <summary>
        /// Adds the text box to the error list when invalid and removes it when valid, ignoring
        /// duplicates. OK is enabled only when no text box remains invalid.
        /// </summary>
        private void UpdateValidation(ValidationTextBox textBox, bool valid)
        {
            if (valid)
            {
                if (validationErrorList.Contains(textBox))
                {
                    validationErrorList.Remove(textBox);
                }
            }
            else
            {
                if (!validationErrorList.Contains(textBox))
                {
                    validationErrorList.Add(textBox);
                }
            }
            this.buttonOk.IsEnabled = validationErrorList.Count <= 0;
        }
    }
}
