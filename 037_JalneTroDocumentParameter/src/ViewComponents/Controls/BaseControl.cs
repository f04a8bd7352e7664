/*
 * Abstract base for the controls placed in a row. Its settings are serialized as XML attributes
 * and marked for the designer. Subclasses build the WPF element in BuildDesktopUIElement and pass
 * it through DecorateBuildedDesktopUIElement. That method applies the shared settings for enabled
 * state, visibility, margin, alignment and tooltip. InitDesktopUIBasics supplies the resource
 * dictionary and window width that building relies on, so it should be called before building. A
 * class-level DesignerCreateCustomDataNodeAttribute, read by reflection, decides whether the
 * control creates a custom data node and of what type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JalneTro.DocumentParameter.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;
using JalneTro.Shared.Resources;
using WindowsBase = System.Windows;
using Controls = System.Windows.Controls;
using System.Xml.Serialization;
using System;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    public abstract class BaseControl : DocumentParameterElement, IAmBindable
    {
        // Non-Designer Visible Attributes/Props

        [XmlIgnore]
        public abstract string InitialContent { get; }

        /// <summary>
        /// These defaults apply when an attribute is absent from the XML: span one column, no
        /// offset, enabled and visible.
        /// </summary>
        protected BaseControl()
        {
            this.ColumnSpan = 1;
            this.ColumnOffset = 0;
            this.IsEnabled = true;
            this.IsVisible = true;
        }

        /// <summary>
        /// Returns the same element it was given, changed in place; the alignments default to top
        /// and stretch.
        /// </summary>
        protected WindowsBase.UIElement DecorateBuildedDesktopUIElement(
            WindowsBase.FrameworkElement buildedUiElement,
            WindowsBase.VerticalAlignment verticalAlignment = WindowsBase.VerticalAlignment.Top,
            WindowsBase.HorizontalAlignment horizontalAlignment = WindowsBase.HorizontalAlignment.Stretch
        )
        {
            if (!IsEnabled)
            {
                // Value control should never be disabled if it has value Bind e.g. Value: The value is then readonly = disabled
                // Not so for ComboBoxes and ComboBoxDocumentProperties, since they are disabled if they are readonly = editable=false
                buildedUiElement.IsEnabled = false;
            }

            // Hidden keeps the element's layout space in the grid, unlike Collapsed.
            if (!IsVisible)
            {
                buildedUiElement.Visibility = WindowsBase.Visibility.Hidden;
            }

            // A binding containing "Value:" disables the element even when IsEnabled is true.
            if (Bind != null && Bind.Contains("Value:"))
            {
                buildedUiElement.IsEnabled = false;
            }

            buildedUiElement.Margin = new WindowsBase.Thickness(8);
            buildedUiElement.VerticalAlignment = verticalAlignment;
            buildedUiElement.HorizontalAlignment = horizontalAlignment;

            if (!string.IsNullOrWhiteSpace(this.ToolTip))
            {
                // The tooltip wraps at the window width given to InitDesktopUIBasics, so long text
                // stays inside the window.
                var tooltip = new WindowsBase.Controls.TextBlock()
                {
                    TextWrapping = WindowsBase.TextWrapping.Wrap,
                    MaxWidth = this.DesktopUIWidth,
                    Text = this.ToolTip,
                };

                buildedUiElement.ToolTip = tooltip;
            }

            return buildedUiElement;
        }

        [DesignerElement()]
        [DefaultValue(1)]
        [XmlAttribute(AttributeName = "ColumnSpan")]
        public int ColumnSpan { get; set; }

        [DesignerElement()]
        [DefaultValue(0)]
        [XmlAttribute(AttributeName = "ColumnOffset")]
        public int ColumnOffset { get; set; }

        [DesignerElement]
        [XmlAttribute(AttributeName = "Bind")]
        public string Bind { get; set; }

        [DesignerElement]
        [XmlAttribute(AttributeName = "ToolTip")]
        public string ToolTip { get; set; }

        [DesignerElement]
        [XmlAttribute(AttributeName = "OnChange")]
        public string OnChange { get; set; }

        [DesignerElement]
        [XmlAttribute(AttributeName = "Id")]
        public override string Id { get; set; }

        [DesignerElement]
        [XmlAttribute(AttributeName = "IsEnabled")]
        public bool IsEnabled { get; set; }

        [DesignerElement]
        [XmlAttribute(AttributeName = "IsVisible")]
        public bool IsVisible { get; set; }

        [XmlIgnore]
        protected WindowsBase.ResourceDictionary DesktopUIResourceDictionary { get; private set; }

        /// <summary>
        /// Stays at zero until InitDesktopUIBasics sets it.
        /// </summary>
        [XmlIgnore]
        // images can sometimes grow bigger than the window size, causing trimming of the UI
        protected double DesktopUIWidth { get; set; }

        public void InitDesktopUIBasics(WindowsBase.ResourceDictionary resources, double windowWidth)
        {
            this.DesktopUIResourceDictionary = resources;
            this.DesktopUIWidth = windowWidth;
        }

        /// <summary>
        /// definedDataNode is the node tied to this control, allDataNodes holds every node, and
        /// observeCallback lets the control register observers.
        /// </summary>
        public abstract WindowsBase.UIElement BuildDesktopUIElement(CustomDataNode definedDataNode, IEnumerable<CustomDataNode> allDataNodes, System.Action<ObserveCallback> observeCallback);

        /// <summary>
        /// The designer path passes null for all three arguments, so an override of
        /// BuildDesktopUIElement used by the designer has to handle nulls.
        /// </summary>
        public virtual WindowsBase.UIElement BuildDesignerUIElement()
        {
            return BuildDesktopUIElement(null, null, null);
        }

        /// <summary>
        /// The name is always the runtime class name, for example "TextBox" for a TextBox control.
        /// </summary>
        [XmlIgnore]
        // Don't know why, but Xml Serializer will think that "Name" is an indexed attribute
        // Strange that there is no conflict but doesn't matter
        public override string Name => GetType().Name;

        private DesignerCreateCustomDataNodeAttribute CustomDataNodeAttribute
        {
            get
            {
                // The lookup includes inherited attributes and takes the first one found, or null
                // when the class has none.
                return GetType().GetCustomAttributes(typeof(DesignerCreateCustomDataNodeAttribute), true).FirstOrDefault() as DesignerCreateCustomDataNodeAttribute;
            }
        }

        /// <summary>
        /// Null when the class has no DesignerCreateCustomDataNodeAttribute.
        /// </summary>
        [XmlIgnore]
        public string CustomDataNodeType => CustomDataNodeAttribute?.Value;

        /// <summary>
        /// False when the class has no DesignerCreateCustomDataNodeAttribute.
        /// </summary>
        [XmlIgnore]
        public bool IncludeCustomDataNode => CustomDataNodeAttribute?.Include ?? false;
    }
}
