/*
 * Builds WPF input controls from document data nodes and writes user edits back into those nodes.
 * Each CreateControl overload stores its node in the control's Tag and derives a TabIndex from the
 * grid position. When an observe callback is given, the control's change event first copies the
 * control state into the node through the matching AssignFromControl overload and then runs the
 * callback, so the node is already current when the callback reads it. Grouped checkbox nodes are
 * shown as one combo box, where picking an item marks exactly one node as checked.
 */
namespace JalneTro.DocumentParameter.View
{
    using JalneTro.DocumentParameter.Controls;
    using JalneTro.Shared.Document;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public static class DataNodeExtensions
    {
        /// <summary>
        /// Shows a group of checkbox nodes as one exclusive choice. TabIndex grows with the row and
        /// the column, for example row 2, column 1, columnCount 3 gives 10*2*3 + 1*5 = 65.
        /// </summary>
        public static Control CreateControl(this CustomDataNodeGroup dataNodeGroup, Thickness controlMargin, int row, int column, int columnCount)
        {
            var result = new ComboBox()
            {
                Margin = controlMargin,
                Tag = dataNodeGroup,
                TabIndex = (10 * row * columnCount) + (column * 5)
            };

            // A leading blank item lets the box show "nothing chosen". Index 0 stays selected when
            // no node is checked.
            result.Items.Add(new ComboBoxItem() { Content = "" });
            result.SelectedIndex = 0;

            dataNodeGroup.DataNodes.ForEach(dataNode =>
            {
                var cbi = new ComboBoxItem()
                {
                    Content = dataNode.Label,
                    Tag = dataNode,
                };
                result.Items.Add(cbi);

                // Each checked node replaces the previous selection, so if several are checked,
                // the last one in list order ends up shown.
                if (dataNode is CheckBoxNode isChecked && isChecked.IsChecked)
                {
                    result.SelectedItem = cbi;
                }
            });

            return result;
        }

        /// <summary>
        /// Dispatches on the node's runtime type. Any type not listed gets null, so callers must
        /// allow for a missing control.
        /// </summary>
        public static Control CreateControl(this CustomDataNode dataNode, FrameworkElement parent, Thickness controlMargin, int row, int column, int columnCount, Action observeCallback = null)
        {
            switch (dataNode)
            {
                case LabelNode labelNode:
                    return CreateControl(labelNode, parent, controlMargin, row, column, columnCount, observeCallback);
                case TextNode textNode:
                    return CreateControl(textNode, controlMargin, row, column, columnCount, observeCallback);
                case DateTimeNode dateTimeNode:
                    return CreateControl(dateTimeNode, controlMargin, row, column, columnCount, observeCallback);
                case CheckBoxNode checkBoxNode:
                    return CreateControl(checkBoxNode, controlMargin, row, column, columnCount, observeCallback);
                case ComboBoxNode comboBoxNode:
                    return CreateControl(comboBoxNode, controlMargin, row, column, columnCount, observeCallback);
                default:
                    return null;
            }
        }

        public static Control CreateControl(this LabelNode dataNode, FrameworkElement parent, Thickness controlMargin, int row, int column, int columnCount, Action observeCallback)
        {
            // TryFindResource gives null when the resource is absent, and a null Style makes the
            // label use its default look. The label ignores the grid position and the callback,
            // and it gets no TabIndex because it cannot take focus.
            var labelStyle = parent.TryFindResource("PanelHeader") as Style;
            var result = new Label
            {
                Style = labelStyle,
                Margin = controlMargin,
                Content = dataNode.Label,
                Tag = dataNode,
                Focusable = false
            };

            return result;
        }

        /// <summary>
        /// Height in device-independent units given to each line of a multiline text box.
        /// </summary>
        public const int RowHeight = 35;

        public const int MaxControlsPerUsercontrol = 5;
        public static Control CreateControl(this TextNode dataNode, Thickness controlMargin, int row, int column, int columnCount, Action observeCallback)
        {
            // Non-empty text is trimmed for display only. The node keeps its untrimmed value until
            // the first edit, and then the box's text is written back.
            var result = new ValidationTextBox(null)
            {
                Margin = controlMargin,
                AcceptsReturn = dataNode.Multiline,
                Text = string.IsNullOrEmpty(dataNode.Text) ? dataNode.Text : dataNode.Text.Trim(),
                Tag = dataNode,
                TabIndex = (10 * row * columnCount) + (column * 5),
                Required = dataNode.Required,
                RegexPattern = dataNode.Regex,
                ValidationMessage = dataNode.ValidationMessage,
                ConfiguredToolTip = dataNode.Tooltip
            };

            if (dataNode.Multiline)
            {
                result.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                // The box height scales with the configured line count, for example 4 rows give 35
                // * 4 = 140.
                result.ControlHeight = RowHeight * dataNode.MultilineRows;
                result.TextWrapping = TextWrapping.Wrap;
            }

            if (observeCallback != null)
            {
                // Writing back on KeyUp means each keystroke updates the node before the callback
                // runs.
                result.KeyUp += (sender, args) =>
                {
                    AssignFromControl(dataNode, result);
                    observeCallback();
                };
            }

            return result;
        }

        public static Control CreateControl(this DateTimeNode dataNode, Thickness controlMargin, int row, int column, int columnCount, Action observeCallback)
        {
            // A node without a date shows today's date, but the node itself stays null until the
            // picker's selection changes.
            var result = new DatePicker()
            {
                Margin = controlMargin,
                SelectedDate = dataNode.DateTime ?? DateTime.Now,
                Tag = dataNode,
                TabIndex = (10 * row * columnCount) + (column * 5)
            };

            // The handler is attached after SelectedDate is set in the initializer, so building
            // the control does not fire the callback.
            if (observeCallback != null)
            {
                result.SelectedDateChanged += (sender, args) =>
                {
                    AssignFromControl(dataNode, result);
                    observeCallback();
                };
            }

            return result;
        }

        public static Control CreateControl(this CheckBoxNode dataNode, Thickness controlMargin, int row, int column, int columnCount, Action observeCallback)
        {
            Control result;
            // Input-enabled nodes get the custom checkbox that also carries editable text. Only
            // the plain CheckBox branch below wires the observe callback.
            if (dataNode.IsInputEnabled)
            {
                result = new JalneTro.Controls.InputCheckBox()
                {
                    Margin = controlMargin,
                    IsChecked = dataNode.IsChecked,
                    TextContent = dataNode.Label,
                    Tag = dataNode,
                    TabIndex = (10 * row * columnCount) + (column * 5)
                };
            }
            else
            {
                result = new CheckBox()
                {
                    Margin = controlMargin,
                    IsChecked = dataNode.IsChecked,
                    Content = dataNode.Label,
                    Tag = dataNode,
                    TabIndex = (10 * row * columnCount) + (column * 5)
                };

                if (observeCallback != null)
                {
                    var cbCheckbox = (CheckBox)result;
                    // A plain CheckBox raises separate Checked and Unchecked events, so both must
                    // be handled to catch every toggle.
                    cbCheckbox.Checked += (sender, args) =>
                    {
                        AssignFromControl(dataNode, result);
                        observeCallback();
                    };
                    cbCheckbox.Unchecked += (sender, args) =>
                    {
                        AssignFromControl(dataNode, result);
                        observeCallback();
                    };
                }
            }

            return result;
        }

        public static Control CreateControl(this ComboBoxNode dataNode, Thickness controlMargin, int row, int column, int columnCount, Action observeCallback)
        {
            // Search-enabled nodes use the filtering combo box, typed as ComboBox so the code
            // below treats both kinds alike.
            var result = dataNode.IsSearchEnabled
                ? (ComboBox)new JalneTro.Controls.FilteredComboBox()
                : new ComboBox();

            result.Margin = controlMargin;
            result.Tag = dataNode;
            result.TabIndex = (10 * row * columnCount) + (column * 5);

            if (dataNode.IsEditable)
            {
                result.IsEditable = true;
            }

            List<ComboBoxItem> nodeList = new List<ComboBoxItem>();
            ComboBoxItem selectedItem = null;
            // Each item keeps its list key in Uid and the whole entry in Tag, while Content shows
            // the value text. An item is preselected when its key equals the stored SelectedValue.
            dataNode.ListItems.ToList().ForEach(t =>
            {
                ComboBoxItem cbi = new ComboBoxItem()
                {
                    Style = null,
                    Content = t.Value,
                    Uid = t.Key,
                    IsSelected = t.Key == dataNode.SelectedValue,
                    Tag = t,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    HorizontalContentAlignment = HorizontalAlignment.Left
                };
                nodeList.Add(cbi);

                if (t.Key == dataNode.SelectedValue)
                {
                    selectedItem = cbi;
                }
            });

            // If no key matched, SelectedValue is retried as display text, for example a stored
            // "Apple" still selects the entry keyed "a" whose value is "Apple". SingleOrDefault
            // throws when more than one item shows that same text.
            if (selectedItem == null)
            {
                var item = nodeList.SingleOrDefault(x => Convert.ToString(x.Content) == dataNode.SelectedValue);
                if (item != null)
                {
                    selectedItem = item;
                    selectedItem.IsSelected = true;
                }
            }

            // ItemsSource is set before SelectedItem so the selected item is already in the list.
            // The handler is attached afterwards, so this initial selection does not fire the
            // callback.
            result.ItemsSource = nodeList;
            result.SelectedItem = selectedItem;

            if (observeCallback != null)
            {
                result.SelectionChanged += (sender, args) =>
                {
                    AssignFromControl(dataNode, result);
                    observeCallback();
                };
            }

            return result;
        }

        /// <summary>
        /// Reference equality against the selected item's Tag checks only that node and clears
        /// every other checkbox node. The leading blank item has no Tag, so choosing it clears them
        /// all. With no selection at all, the nodes are left unchanged.
        /// </summary>
        public static void AssignFromControl(this CustomDataNodeGroup dataNodeGroup, Control control)
        {
            if (control is ComboBox cb)
            {
                ComboBoxItem item = cb.SelectedItem as ComboBoxItem;
                dataNodeGroup.DataNodes.ForEach(dataNode =>
                {
                    if (dataNode is CheckBoxNode isChecked && item != null)
                    {
                        isChecked.IsChecked = item.Tag == dataNode;
                    }
                });
            }
        }

        /// <summary>
        /// These are separate checks rather than else branches, so every matching type's overload
        /// runs. Label nodes and unknown types fall through untouched.
        /// </summary>
        public static void AssignFromControl(this CustomDataNode dataNode, Control control)
        {
            if (dataNode is TextNode tn)
            {
                AssignFromControl(tn, control);
            }
            if (dataNode is DateTimeNode dt)
            {
                AssignFromControl(dt, control);
            }
            if (dataNode is CheckBoxNode ch)
            {
                AssignFromControl(ch, control);
            }
            if (dataNode is ComboBoxNode cb)
            {
                AssignFromControl(cb, control);
            }
        }

        public static void AssignFromControl(this TextNode dataNode, Control control)
        {
            // Only a ValidationTextBox is read. Any other control leaves the node as it was.
            if (control is ValidationTextBox textBox)
            {
                dataNode.Text = textBox.Text;
            }
        }

        public static void AssignFromControl(this DateTimeNode dataNode, Control control)
        {
            if (control is DatePicker datePicker)
            {
                // A cleared picker writes null back to the node.
                dataNode.DateTime = datePicker.SelectedDate;
            }
        }

        public static void AssignFromControl(this CheckBoxNode dataNode, Control control)
        {
            if (control is CheckBox checkBox)
            {
                // An undetermined (null) check state is stored as unchecked.
                dataNode.IsChecked = checkBox.IsChecked.HasValue && checkBox.IsChecked.Value;
            }
            if (control is JalneTro.Controls.InputCheckBox inputCheckBox)
            {
                dataNode.IsChecked = inputCheckBox.IsChecked.HasValue && inputCheckBox.IsChecked.Value;
                // The custom checkbox also lets the user edit its text, which becomes the node's
                // new label.
                dataNode.Label = inputCheckBox.TextContent;
            }
        }

        public static void AssignFromControl(this ComboBoxNode dataNode, Control control)
        {
            if (control is ComboBox comboBox)
            {
                ComboBoxItem selectedItem = comboBox.SelectedItem as ComboBoxItem;
                // The item's Uid holds the list key, so the key is stored rather than the display
                // text. No selection gives null.
                dataNode.SelectedValue = selectedItem?.Uid;
                // In an editable box, text typed without picking a list item is kept as the value
                // itself.
                if (dataNode.SelectedValue == null && dataNode.IsEditable)
                {
                    dataNode.SelectedValue = comboBox.Text;
                }
            }
        }
    }
}
