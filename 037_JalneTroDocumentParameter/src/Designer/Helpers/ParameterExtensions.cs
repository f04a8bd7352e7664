/*
 * Declares delegate types for designer events such as property and value changes, element removal
 * and selection, tab add, delete and clear, view focus and error messages. A two-member enum tells
 * custom data nodes from base controls, and a small interface exposes a settable Bind string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using JalneTro.DocumentParameter.ViewComponents;

namespace JalneTro.DocumentParameter.Designer.Helpers
{
    public delegate void ValueChangedHandler(JalneTro.DocumentParameter.Designer.Elements.Properties.BaseControlProperty property, object value);
    public delegate void AutoCompleteTextBoxChangedHandler(object sender, string text);
    public delegate void ViewValueChangedHandler(string value);
    public delegate void RemoveElementHandler(Elements.DocumentParameterElement element);
    /// <summary>
    /// The view defaults to null, so a selection change can be raised without naming a designer
    /// tab.
    /// </summary>
    public delegate void SelectedControlChangeHandler(Elements.DocumentParameterElement control, Views.DesignerViewTabItem view = null);
    public delegate void ParameterPropertyChangedHandler(Elements.DocumentParameterElement control, string name, object value);
    /// <summary>
    /// Returns the created tab; the view to build it from is optional.
    /// </summary>
    public delegate Views.DesignerViewTabItem AddTabHandler(ViewComponents.View view = null);
    public delegate void ClearTabItemsHandler();
    public delegate void DeleteViewHandler(Views.DesignerViewTabItem view);
    /// <summary>
    /// populateHistory defaults to true, so callers must pass false explicitly to skip recording
    /// the change.
    /// </summary>
    public delegate void ViewItemChangeHandler(Views.DesignerViewTabItem view, bool populateHistory = true);
    public delegate void DynamicKeyValueListChangedHandler(object sender, List<Controls.KeyValueItem> items);
    public delegate void FilePickerResultChangedEventHandler(object sender, string result);
    public delegate void ViewGotFocusHandler(Views.DesignerViewTabItem view);

    /// <summary>
    /// The message is optional and defaults to null.
    /// </summary>
    public delegate void ShowErrorMessageHandler(string message = null);

    public enum ParameterType { CustomDataNode, BaseControl}
}

namespace JalneTro.DocumentParameter.ViewComponents
{
    public interface IAmBindable
    {
        string Bind { get; set; }
    }
}
