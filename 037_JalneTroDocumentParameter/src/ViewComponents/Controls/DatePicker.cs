/*
 * Builds a WPF date picker for a date parameter, starting from the node's stored date, else a
 * parseable InitialValue, else the current time. The field selectedDateBefore holds the last
 * non-empty date, and the selection handler uses it to refill a cleared picker. Every other change
 * reports the date, formatted with DateFormat, through observeCallback. Typed text the picker
 * rejects is read as a shortcut: "t" selects today and an integer shifts the current date by that
 * many days.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using DPicker = System.Windows.Controls.DatePicker;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined datepicker control.
    /// </summary>
    [DesignerCreateCustomDataNode("DateTimeNode")]
    public class DatePicker : BaseValueControl
    {
        /// <summary>
        /// Last non-null selection; default(DateTime) means unset, so only the first parseable
        /// InitialValue seeds it through the setter.
        /// </summary>
        private DateTime selectedDateBefore;

        /// <summary>
        ///     Gets or sets the initial value.
        /// </summary>
        /// <value>
        ///     The initial value.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Value")]
        [DesignerElement(OverrideType = typeof(DateTime), Visible = true, OppositeProperty = "Value")]
        public override string InitialValue
        {
            get => initialValue;
            set
            {
                initialValue = value;
                // The unset check means later assignments, including the normalised one at the end
                // of the build, never overwrite an earlier seeded date.
                if (selectedDateBefore == default(DateTime) && DateTime.TryParse(initialValue, out var retDateTime))
                {
                    selectedDateBefore = retDateTime;
                }
            }
        }

        private string initialValue;

        /// <summary>
        ///     Gets or sets the date format.
        /// </summary>
        /// <value>
        ///     The date format.
        /// </value>
        [DesignerElement]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Format")]
        public string DateFormat { get; set; }

        /// <summary>
        ///     Builds datepicker control from defined structure.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>
        ///     datepicker control
        /// </returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode,
            IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            DateTime? storedDate = null;
            // A stored node value wins over the configured InitialValue and is reformatted with
            // DateFormat, so InitialValue matches what the change handler later reports.
            if (definedDataNode != null && DateTime.TryParse(definedDataNode.GetValue(), out var retDateTime))
            {
                storedDate = retDateTime;
                InitialValue = retDateTime.ToString(DateFormat);
            }

            var defaultDate = storedDate ?? DateTime.Now;
            // Runs only without a stored date: an exact parse with DateFormat in the current
            // culture comes first, then a general parse; outDate is shared, so either success
            // assigns it, and if both fail the date stays DateTime.Now.
            if (!storedDate.HasValue && !string.IsNullOrWhiteSpace(InitialValue) &&
                ((!string.IsNullOrEmpty(DateFormat) && DateTime.TryParseExact(InitialValue, DateFormat, CultureInfo.CurrentCulture, DateTimeStyles.None, out var outDate)) ||
                 DateTime.TryParse(InitialValue, out outDate)))
            {
                defaultDate = outDate;
            }

            var datePickerControl = new DPicker
            {
                IsTodayHighlighted = true,
                ToolTip = definedDataNode?.Tooltip?.NullIfWhiteSpace()
            };
            datePickerControl.SelectedDateChanged += (sender, args) =>
            {
                if (!datePickerControl.SelectedDate.HasValue)
                {
                    // Reassigning a non-null date raises this event again, which then records and
                    // reports that date, so an empty value is never sent.
                    datePickerControl.SelectedDate = selectedDateBefore;
                    return;
                }

                selectedDateBefore = datePickerControl.SelectedDate.Value;
                var content = datePickerControl.SelectedDate?.ToString(DateFormat);
                observeCallback?.Invoke(new ObserveCallback(Id, content ?? string.Empty, true, OnChange));
            };
            datePickerControl.DateValidationError += (sender, args) =>
            {
                // Shortcuts need a current date to offset from.
                if (!datePickerControl.SelectedDate.HasValue)
                {
                    return;
                }

                if (args.Text != null && args.Text.ToLowerInvariant() == "t")
                {
                    datePickerControl.SelectedDate = DateTime.Now;
                    return;
                }

                // For example, typing "7" moves the selection seven days forward and "-3" three
                // days back; an offset past the DateTime range makes AddDays throw, and the date
                // stays unchanged.
                if (int.TryParse(args.Text, out var daysint))
                {
                    try
                    {
                        datePickerControl.SelectedDate = datePickerControl.SelectedDate.Value.AddDays(daysint);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // An offset beyond the supported date range is ignored like other invalid text.
                    }
                }
            };
            // Assigned after the handlers are attached, so the starting date also raises
            // SelectedDateChanged and is reported through observeCallback.
            datePickerControl.SelectedDate = defaultDate;
            datePickerControl.IsTodayHighlighted = true;
            // Leaves InitialValue as the shown date in DateFormat.
            InitialValue = datePickerControl.SelectedDate?.ToString(DateFormat);

            return DecorateBuildedDesktopUIElement(datePickerControl, VerticalAlignment.Top);
        }

        /// <summary>
        ///     Converts to string.
        /// </summary>
        /// <returns>String of the class.</returns>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
