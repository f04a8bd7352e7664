/*
 * Writes a string value into an existing WPF input element, choosing how by the element's runtime
 * type. Text controls take the value directly. Date pickers and checkboxes parse it. Radio buttons
 * compare it to their own initial value. Combo boxes look for a matching item or fall back to
 * SelectedValue.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using JalneTro.DocumentParameter.Controls;
using JalneTro.DocumentParameter.ViewComponents.Controls;
using DatePicker = System.Windows.Controls.DatePicker;
using Label = System.Windows.Controls.Label;
using RadioButton = System.Windows.Controls.RadioButton;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;

namespace JalneTro.DocumentParameter.ViewComponents
{
    public static class UIElementExtensions
    {
        /// <summary>
        /// Does the Reverse of <see cref="ValidationComboBox.GetDesiredHtmlValue"/>, so converts from Custom Document Property ot the ui value.
        /// </summary>
        public static void InjectValueInto(this IInputElement realUiElement, string value, BaseControl wpfElementBaseControl)
        {
            switch (realUiElement)
            {
                case TextBox textBox:
                    textBox.Text = value;
                    break;
                case ValidationTextBox vTextBox:
                    vTextBox.Text = value;
                    break;
                case TextBlock textBlock:
                    textBlock.Text = value;
                    break;
                case Label label:
                    label.Content = value;
                    break;
                // The when clause means a date that cannot be parsed matches no case, so the
                // picker keeps its current date.
                case DatePicker datePicker when DateTime.TryParse(value, out var datetimeValue):
                    datePicker.SelectedDate = datetimeValue;
                    break;
                case ValidationCheckBox checkBox:
                    {
                        // Text that is not a valid boolean makes TryParse return false, which
                        // unchecks the box.
                        bool.TryParse(value, out bool isChecked);
                        checkBox.IsChecked = isChecked;
                        break;
                    }

                case ValidationRadioButton validationRadio:
                    // A radio button is checked only when the value equals its own InitialValue.
                    // For example, with two radios whose values are "A" and "B", injecting "B"
                    // checks only the second one.
                    if (wpfElementBaseControl is BaseValueControl valueControl && valueControl.InitialValue == value)
                    {
                        validationRadio.IsChecked = true;
                    }
                    else
                    {
                        validationRadio.IsChecked = false;
                    }

                    // Injecting a value always resets the radio's validity.
                    validationRadio.SetIsValid(true);
                    break;
                // This case must come before the general ValidationComboBox case. It handles combo
                // boxes filled with collection node items and matches only on Label; with no
                // match, the selection does not change.
                case ValidationComboBox comboBox when comboBox.Items.Count > 0 && comboBox.Items[0] is ComboBoxCollectionNodeItem:
                    // This break only leaves the loop; the one after the loop leaves the switch.
                    foreach (ComboBoxCollectionNodeItem item in comboBox.Items)
                    {
                        if (item.Label == value)
                        {
                            comboBox.SelectedItem = item;
                            break;
                        }
                    }

                    break;
                case ValidationComboBox comboBox:
                    // Editable combo boxes whose first item is a ComboBoxSimpleItem select the
                    // first item whose Value or Label equals the value. The break after the loop
                    // leaves the switch and skips the SelectedValue assignment.
                    try
                    {
                        // ItemsSource is maybe empty in Designer after refresh.
                        if (comboBox.IsEditable && comboBox.Items.Count > 0 && comboBox.Items[0] is ComboBoxSimpleItem)
                        {
                            foreach (ComboBoxSimpleItem item in comboBox.Items)
                            {
                                if (item.Value == value || item.Label == value)
                                {
                                    comboBox.SelectedItem = item;
                                    break;
                                }
                            }

                            break;
                        }

                        // This seemingly works for editable comboboxes as well...
                        comboBox.SelectedValue = value;
                    }
                    catch (Exception ex)
                    {
                        // A failure only writes a trace warning; the combo box keeps its previous
                        // selection.
                        Trace.TraceWarning($"DocParam: Couldn't set ComboBox Value to '{value}' - possible reason: Multiple ComboBox Controls with same ID but different Elements. Error Message: '{ex.Message}'");
                    }

                    break;
            }
        }
    }
}
