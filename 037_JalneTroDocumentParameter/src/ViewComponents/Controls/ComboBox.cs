using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JalneTro.DocumentParameter.Controls;
using JalneTro.DocumentParameter.Designer.Elements;
using JalneTro.Shared.Document;
using JalneTro.Shared.Helper;
using JalneTro.Shared.NetStandard.Collections.Extensions;

namespace JalneTro.DocumentParameter.ViewComponents.Controls
{
    /// <summary>
    ///     Defined combobox control.
    /// </summary>
    [DesignerCreateCustomDataNode("TextNode")]
    public class ComboBox : BaseValueControl
    {
        /// <summary>
        /// Set once a collection node is bound; afterwards selection drives mappings instead of
        /// reporting a single value.
        /// </summary>
        private bool _isInCollectionMode;

        /// <summary>
        ///     Gets or sets the items.
        /// </summary>
        /// <value>
        ///     The items.
        /// </value>
        [DesignerElement]
        [System.Xml.Serialization.XmlElement(ElementName = "Item")]
        public List<ComboBoxSimpleItem> Items { get; set; }

        /// <summary>
        ///     Gets or sets the mappings for the collection dependencies in the combobox
        /// </summary>
        /// <value>
        ///     The collection selection mappings.
        /// </value>
        [System.Xml.Serialization.XmlElement(ElementName = "CollectionSelectionMap")]
        public List<ComboBoxCollectionSelectionMap> CollectionSelectionMappings { get; set; }

        /// <summary>
        ///     Gets or sets the collection label member.
        /// </summary>
        /// <value>
        ///     The collection label member.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "CollectionLabelMember")]
        public string CollectionLabelMember { get; set; }

		/// <summary>
		/// Gets or sets the collection placeholder.
		/// </summary>
		/// <value>
		/// The collection placeholder.
		/// </value>
		[DesignerElement]
		[System.Xml.Serialization.XmlAttribute(AttributeName = "CollectionPlaceholder")]
		public string CollectionPlaceholder { get; set; }

        /// <summary>
        ///     Gets or sets the default value. When the defined value is given, the result will be considered as invalid.
        /// </summary>
        /// <value>
        ///     The is invalid when value.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsInvalidWhenValue")]
        public string IsInvalidWhenValue { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is editable.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </value>
        [DesignerElement]
        [System.Xml.Serialization.XmlAttribute(AttributeName = "IsEditable")]
        public bool IsEditable { get; set; }

        /// <summary>
        ///     Builds combobox control from defined structure.
        /// </summary>
        /// <param name="definedDataNode">the defined datanode of the document element</param>
        /// <param name="allDataNodes">all datanodes of the document</param>
        /// <param name="observeCallback">triggers an observe callback to an external class</param>
        /// <returns>
        ///     combobox control
        /// </returns>
        public override UIElement BuildDesktopUIElement(CustomDataNode definedDataNode,
            IEnumerable<CustomDataNode> allDataNodes, Action<ObserveCallback> observeCallback)
        {
            var comboBoxControl = new ValidationComboBox
            {
                DisplayMemberPath = "Label",
                ToolTip = definedDataNode?.Tooltip?.NullIfWhiteSpace()
            };

            if (definedDataNode != null)
            {
                var value = definedDataNode.GetValue();
                // A blank stored value keeps the definition default rather than clearing the
                // selection.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    InitialValue = value;
                }

                switch (definedDataNode)
                {
                    // Items are rebuilt from the node's list, replacing any items from the
                    // definition; the list key becomes Value and the list text becomes Label.
                    case ComboBoxNode comboBoxNode:
                        comboBoxControl.SelectedValuePath = "Value";
                        Items = new List<ComboBoxSimpleItem>();
                        foreach (var keyValuePair in comboBoxNode.ListItems)
                        {
                            Items.Add(
                                new ComboBoxSimpleItem
                                {
                                    Label = keyValuePair.Value,
                                    Value = keyValuePair.Key
                                });
                        }

                        IsEditable = comboBoxNode.IsEditable;

                        foreach (var item in Items)
                        {
                            comboBoxControl.Items.Add(item);
                        }
                        break;
                    case CollectionNode collectionNode:
                        // In collection mode the control has no single value of its own, so
                        // SelectedValue is never set and no value is reported under this control's
                        // Id.
                        _isInCollectionMode = true;

                        // The placeholder is a fake row holding only the label member, so mapping
                        // it reports empty strings for every other source.
                        if (CollectionPlaceholder != null)
                        {
                            var placeHolderItem =  new ComboBoxCollectionNodeItem(new Dictionary<string, string>(){{CollectionLabelMember, CollectionPlaceholder }}){LabelKey = CollectionLabelMember};
                            comboBoxControl.Items.Add(placeHolderItem);
                        }

                        foreach (var element in collectionNode.Elements)
                        {
                            var dic = new Dictionary<string, string>();

                            foreach (var dataNode in element.DataNodes)
                            {
                                // A repeated data node id keeps the last value instead of
                                // throwing.
                                dic[dataNode.Id] = dataNode.GetValue();
                            }

                            var item =  new ComboBoxCollectionNodeItem(dic) { LabelKey = CollectionLabelMember };
                            comboBoxControl.Items.Add(item);
                        }

                        // Selects the placeholder if present, otherwise the first element; this
                        // selection may be replaced below by the label-member lookup.
                        comboBoxControl.SelectedIndex = 0;
                        break;
                    default:
                        comboBoxControl.SelectedValuePath = "Value";
                        foreach (var item in Items)
                        {
                            comboBoxControl.Items.Add(item);
                        }

                        // For an editable box a free-typed initial value that matches no item is
                        // added as its own item so it can still be selected.
                        if (IsEditable && !Items.Any(x => x.Value == InitialValue || x.Label == InitialValue))
                        {
                            comboBoxControl.Items.Add(new ComboBoxSimpleItem
                            {
                                Label = InitialValue,
                                Value = InitialValue
                            });
                        }
                        break;
                }
            }

            if (!_isInCollectionMode)
            {
                if (IsEditable)
                {
                    comboBoxControl.IsEditable = true;
                }

                // SelectedValue matches against Value, so a stored label alone will not select an
                // item.
                comboBoxControl.SelectedValue = InitialValue;
            }

            // A null initial value never counts as invalid, even when IsInvalidWhenValue is also
            // null.
            if (InitialValue != null && InitialValue == IsInvalidWhenValue)
            {
                IsValid = false;
            }
            else
            {
                IsValid = true;
            }

            comboBoxControl.SetIsValid(IsValid);

            if (observeCallback != null)
            {
                if (IsEditable && !_isInCollectionMode)
                {
                    // Typed text in an editable box raises no selection change, so losing focus
                    // reports it; a matching item reports its Value instead of the text.
                    comboBoxControl.LostFocus += (sender, args) =>
                    {
                        if (comboBoxControl.SelectedItem is ComboBoxSimpleItem item)
                        {
                            SetSelectedValue(observeCallback, comboBoxControl, item.Value);
                        }
                        else
                        {
                            SetSelectedValue(observeCallback, comboBoxControl, comboBoxControl.Text);
                        }
                    };
                }

                comboBoxControl.SelectionChanged += (sender, args) =>
                {
                    if (!_isInCollectionMode)
                    {
                        // An empty AddedItems list means the selection was cleared, which in an
                        // editable box happens while typing, so the text is reported instead.
                        if (args.AddedItems.Count > 0)
                        {
                            if (args.AddedItems.First() is ComboBoxSimpleItem item)
                            {
                                SetSelectedValue(observeCallback, comboBoxControl, item.Value);
                            }
                        }
                        else if (comboBoxControl.IsEditable)
                        {
                            SetSelectedValue(observeCallback, comboBoxControl, comboBoxControl.Text);
                        }
                    }
                    else if(args.AddedItems.Count > 0)
                    {
                        // A selection that is not a collection item arrives here as null, and
                        // EvalMappings ignores it.
                        var selectedItem = args.AddedItems.First() as ComboBoxCollectionNodeItem;
                        EvalMappings(observeCallback, selectedItem);
                    }
                };
            }

            if (_isInCollectionMode)
            {
                // try to find item of combobox identified via LabelMember
                var labelMemberMap =
                    CollectionSelectionMappings?.FirstOrDefault(x => x.Source == CollectionLabelMember);
                if (labelMemberMap != null)
                {

                    // The mapping whose source is the label member shows which document node
                    // already holds the chosen label, so a saved choice is selected again.
                    var node = allDataNodes != null
                        ? allDataNodes.FirstOrDefault(x => x.Id == labelMemberMap.Target)
                        : null;

                    if (node != null)
                    {
                        // The foreach cast assumes every item is a collection item, which holds
                        // because collection mode adds only those.
                        foreach (ComboBoxCollectionNodeItem comboBoxItem in comboBoxControl.Items)
                        {
                            if (comboBoxItem.Label == node.GetValue())
                            {
                                comboBoxControl.SelectedItem = comboBoxItem;
                                break;
                            }
                        }

                    }
                }

                // set mapping or first combobox item
                EvalMappings(observeCallback, (ComboBoxCollectionNodeItem)comboBoxControl.SelectedItem);
            }

            return DecorateBuildedDesktopUIElement(comboBoxControl, VerticalAlignment.Top);
        }

        private void EvalMappings(Action<ObserveCallback> observeCallback, ComboBoxCollectionNodeItem selectedItem)
        {
            if (selectedItem == null || observeCallback == null)
            {
                return;
            }

            var cdi = (ComboBoxCollectionNodeItem)selectedItem;
            if (CollectionSelectionMappings == null)
            {
                return;
            }

            foreach (var collectionSelectionMap in CollectionSelectionMappings)
            {
                var val = cdi.GetValue(collectionSelectionMap.Source);
                // Each mapped target is filled from the selected row; a missing source key yields
                // an empty string, and no change function runs per target.
                observeCallback(new ObserveCallback(collectionSelectionMap.Target, val, true, string.Empty));
            }

            // A final call with no Id carries OnChange once, after all targets have been written.
            observeCallback(new ObserveCallback(null, null, true, OnChange));
        }

        private void SetSelectedValue(Action<ObserveCallback> observeCallback, ValidationComboBox validationComboBox,
            string currentValue)
        {
            string inputValue = currentValue;
            if (inputValue != null && inputValue == IsInvalidWhenValue)
            {
                IsValid = false;
            }
            else
            {
                IsValid = true;
            }

            validationComboBox.SetIsValid(IsValid);
            observeCallback(new ObserveCallback(Id, inputValue, IsValid, OnChange));
        }
    }

    /// <summary>
    ///     Defined combobox collection item.
    /// </summary>
    public class ComboBoxCollectionNodeItem
    {
        private readonly Dictionary<string, string> _dic;

        /// <summary>
        ///     Constructors
        /// </summary>
        public ComboBoxCollectionNodeItem(Dictionary<string, string> dic)
        {
            _dic = dic;
        }

        /// <summary>
        ///     Gets the value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public string GetValue(string key)
        {
            // A missing key returns an empty string instead of throwing; a null key still throws.
            if (_dic.ContainsKey(key))
            {
                return _dic[key];
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets or sets the label key.
        /// </summary>
        /// <value>
        /// The label key.
        /// </value>
        public string LabelKey { get; set; }

        /// <summary>
        ///     Label property for combobox binding
        /// </summary>
        /// <value>
        ///     The label.
        /// </value>
        public string Label
        {
            get
            {
                // LabelKey must be set before binding reads Label, otherwise the lookup throws on
                // a null key.
                if (_dic.ContainsKey(LabelKey))
                {
                    return _dic[LabelKey];
                }

                return string.Empty;
            }
        }
    }

    /// <summary>
    ///     Defines collection selection mapping.
    /// </summary>
    public class ComboBoxCollectionSelectionMap
    {
        /// <summary>
        ///     Gets or sets the source.
        /// </summary>
        /// <value>
        ///     The source.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Source")]
        public string Source { get; set; }

        /// <summary>
        ///     Gets or sets the target.
        /// </summary>
        /// <value>
        ///     The target.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Target")]
        public string Target { get; set; }
    }

    /// <summary>
    ///     Defined combobox item.
    /// </summary>
    public class ComboBoxSimpleItem
    {
        /// <summary>
        ///     Gets or sets the value.
        /// </summary>
        /// <value>
        ///     The value.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Value")]
        public string Value { get; set; }

        /// <summary>
        ///     Gets or sets the label.
        /// </summary>
        /// <value>
        ///     The label.
        /// </value>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Label")]
        public string Label { get; set; }
    }
}
