/*
 * Defines the common base for the field nodes of a content section. It holds shared layout and
 * state attributes, a factory that picks the concrete node class from an XML element name, and
 * per-type access to each node's single value. Subclasses parse their own settings after the base
 * XElement constructor, and serialize by listing name/value pairs in
 * GetAttributesForDeserialization. CreateAttributesDeserializedString turns that list into
 * attribute text, leaving out every value equal to its default. Static helpers also build and
 * parse the XPath strings that address a node's value by element name and id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Document
{
    [DataContract]
    [KnownType(typeof(Image))]
    [KnownType(typeof(Bitmap))]
    public abstract class CustomDataNode : ICloneable
    {
        /// <summary>
        /// CheckBoxNode and ComboBoxNode copy only Id and Label and CollectionNode only Id, so the
        /// value itself is not carried over.
        /// </summary>
        public abstract CustomDataNode CreateNew(bool isDesignMode);

        [DataMember]
        [XmlAttribute]
        public bool Visible { get; set; } = true;

        protected CustomDataNode()
        {
        }

        /// <summary>
        /// Each shared attribute is looked up by name with the fallback given beside it, so a bare
        /// element yields empty Id, Label and Tooltip, zero layout values, and Visible true.
        /// </summary>
        protected CustomDataNode(XElement element)
        {
            Id = element.AttributeCaseIrrelevant<string>("Id", string.Empty);
            Label = element.AttributeCaseIrrelevant<string>("Label", string.Empty);
            Row = element.AttributeCaseIrrelevant<int>("Row", 0);
            Column = element.AttributeCaseIrrelevant<int>("Column", 0);
            Locked = element.AttributeCaseIrrelevant<bool>("Locked", false);
            ReadOnly = element.AttributeCaseIrrelevant<bool>("ReadOnly", false);
            ColumnSpan = element.AttributeCaseIrrelevant<int>("ColumnSpan", 0);
            Visible = element.AttributeCaseIrrelevant<bool>("Visible", true);
            Tracked = element.AttributeCaseIrrelevant<bool>("Tracked", false);
            Tooltip = element.AttributeCaseIrrelevant<string>("Tooltip", string.Empty);
        }

        [DataMember]
        [XmlAttribute]
        public string Id { get; set; }

        [DataMember]
        [XmlAttribute]
        public string Label { get; set; }

        [DataMember]
        [XmlAttribute]
        public int Row { get; set; }

        [DataMember]
        [XmlAttribute]
        public int Column { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool Locked { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool ReadOnly { get; set; }

        [DataMember]
        [XmlAttribute]
        public int ColumnSpan { get; set; }

        [DataMember]
        [XmlAttribute]
        public bool Tracked { get; set; }

        [DataMember]
        [XmlAttribute]
        public string Tooltip { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow: reference members such as a combo box's ListItems or a
        /// collection's Elements are shared between the original and the clone.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Stores the string in the property that holds each node type's content; types not listed,
        /// such as LabelNode or CollectionNode, ignore the call. DateTime.Parse and bool.Parse
        /// throw FormatException on text they cannot read, e.g. "yes" for a checkbox.
        /// </summary>
        public void SetValue(string data)
        {
            if (this is TextNode)
            {
                (this as TextNode).Text = data;
            }
            else if (this is ImageNode)
            {
                (this as ImageNode).ImageBase64 = data;
            }
            else if (this is DateTimeNode)
            {
                (this as DateTimeNode).DateTime = DateTime.Parse(data);
            }
            else if (this is CheckBoxNode)
            {
                (this as CheckBoxNode).IsChecked = bool.Parse(data);
            }
            else if (this is ComboBoxNode)
            {
                (this as ComboBoxNode).SelectedValue = data;
            }
            else if (this is XPathNode xPathNode)
            {
                xPathNode.Value = data;
            }
            else if (this is RawTextNode rawTextNode)
            {
                rawTextNode.Value = data;
            }
        }

        public string GetValue()
        {
            // Mirrors SetValue: checkbox values come back as lowercase "true" or "false" via
            // XmlConvert, dates as year-month-day with the time dropped or null when unset, and
            // types without a value return an empty string rather than null.
            if (this is TextNode)
            {
                return (this as TextNode).Text;
            }
            else if (this is ImageNode)
            {
                return (this as ImageNode).ImageBase64;
            }
            else if (this is CheckBoxNode)
            {
                return XmlConvert.ToString((this as CheckBoxNode).IsChecked);
            }
            else if (this is DateTimeNode)
            {
                return (this as DateTimeNode).DateTime == null ? null : XmlConvert.ToString((this as DateTimeNode).DateTime.GetValueOrDefault(), "yyyy'-'MM'-'dd");
            }
            else if (this is ComboBoxNode)
            {
                return (this as ComboBoxNode).SelectedValue;
            }
            else if (this is XPathNode xPathNode)
            {
                return xPathNode.Value;
            }
            else if (this is RawTextNode rawTextNode)
            {
                return rawTextNode.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Three outcomes: false when invalid, true when valid or not checked here, and null for
        /// combo boxes, whose validity this method leaves open. A checkbox fails only when it is
        /// required and unchecked.
        /// </summary>
        public bool? IsValid()
        {
            if (this is TextNode)
            {
                var textNode = this as TextNode;
                return IsValidForTextBox(textNode.Required, textNode.GetValue(), textNode.Regex);
            }
            else if (this is ComboBoxNode)
            {
                return null;
            }
            else if (this is CheckBoxNode)
            {
                var checkBoxNode = this as CheckBoxNode;
                return checkBoxNode.IsChecked || checkBoxNode.Required == false;
            }
            return true;
        }

        /// <summary>
        /// Unless the field is required, the regex is applied only when something was entered.
        /// Required with "  " gives false; optional with "" and regex ^\d+$ gives true; optional
        /// with "12a" and that regex gives false. Regex.IsMatch finds a match anywhere unless the
        /// pattern is anchored, and an invalid pattern throws ArgumentException.
        /// </summary>
        public static bool IsValidForTextBox(bool isRequired, string value, string regEx)
        {
            string test = value ?? string.Empty;
            if (isRequired)
            {
                if (string.IsNullOrWhiteSpace(test)) return false;
                if (!string.IsNullOrEmpty(regEx) && !Regex.IsMatch(test, regEx)) return false;
            }
            else
            {
                if (!string.IsNullOrEmpty(regEx) && !string.IsNullOrWhiteSpace(test) && !Regex.IsMatch(test, regEx)) return false;
            }

            return true;
        }

        /// <summary>
        /// Element names are matched exactly, including case; a null element returns null and an
        /// unrecognized name throws ArgumentException, so a non-null element never produces null.
        /// </summary>
        public static CustomDataNode ConvertFrom(XElement element)
        {
            if (element == null)
            {
                return null;
            }

            CustomDataNode node;
            string elementName = element.Name.LocalName;
            switch (elementName)
            {
                case "Label":
                    node = new LabelNode(element);
                    break;
                case "Text":
                    node = new TextNode(element);
                    break;
                case "DateTime":
                    node = new DateTimeNode(element);
                    break;
                case CheckBoxNode.ElementName:
                    node = new CheckBoxNode(element);
                    break;
                case "Image":
                    node = new ImageNode(element);
                    break;
                case ComboBoxNode.ElementName:
                    node = new ComboBoxNode(element);
                    break;
                case "Tool":
                    node = new ToolNode(element);
                    break;
                case "Bookmark":
                    node = new BookmarkNode(element);
                    break;
                case "XPath":
                    node = new XPathNode(element);
                    break;
                case CollectionNode.ElementName:
                    node = new CollectionNode(element);
                    break;
                case "RawText":
                    node = new RawTextNode(element);
                    break;
                default:
                    throw new ArgumentException("Can not create CustomDataNode from unknown element name \"" + elementName + "\"");
            }

            return node;
        }

        public static string GetXPathToValue(string elementName, string id)
        {
            string xPath = $"//{elementName}[@id='{id}']";

            if (elementName == ComboBoxNode.ElementName)
            {
                xPath += "/@selectedValue";
            }
            return xPath;
        }

        /// <summary>
        /// Reverses GetXPathToValue: the element name is taken first, then used in a pattern that
        /// captures the id; null comes back when the string does not have that shape.
        /// </summary>
        public static string GetIdFromXPath(string xPath)
        {
            var elementName = GetElementNameFromXPath(xPath);

            var regexPattern = @"^//" + elementName + @"\[@id='(?<id>.+?)'\]$";

            if (elementName == ComboBoxNode.ElementName)
            {
                // For combo boxes the end anchor is removed and /@selectedValue appended, so
                // //ComboBox[@id='c1']/@selectedValue yields "c1".
                regexPattern = regexPattern.Replace("$", string.Empty);
                regexPattern += "/@selectedValue";
            }

            return GetIdFromXPathWithRegex(xPath, regexPattern);
        }

        private static string GetIdFromXPathWithRegex(string xPath, string regexPattern)
        {
            var match = Regex.Match(xPath, regexPattern);

            var group = match.Groups["id"];

            if (!group.Success)
                    return null;

            return group.Value;
        }

        private static string GetElementNameFromXPath(string xPath)
        {
            // The lazy match stops at the first word boundary, so //ComboBox[@id='c1'] gives
            // "ComboBox".
            string regexPattern = @"^//(?<elementName>.+?)\b";

            var match = Regex.Match(xPath, regexPattern);

            var group = match.Groups["elementName"];
            if (!group.Success)
                return null;

            return group.Value;
        }

        /// <summary>
        /// Concatenates the non-default attributes, each preceded by a space, such as id="t1"
        /// row="2", ready to follow the element name.
        /// </summary>
        protected string CreateAttributesDeserializedString()
        {
            StringBuilder sb = new StringBuilder();

            foreach (var attribute in this.GetAttributesForDeserialization())
            {
                sb.Append(attribute.GetDeserializedStringIfNotDefault());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Subclasses list every attribute they write and escape string values themselves, because
        /// AttributeToDeserialize writes values unchanged.
        /// </summary>
        protected abstract IEnumerable<AttributeToDeserialize> GetAttributesForDeserialization();

        /// <summary>
        /// Pairs an attribute name with its value and decides whether the pair should be written by
        /// comparing it with a per-name default.
        /// </summary>
        protected class AttributeToDeserialize
        {
            private readonly string _name;
            private readonly object _value;

            public AttributeToDeserialize(string name, object value)
            {
                _name = name;
                _value = value;
            }

            /// <summary>
            /// Defaults: visible is true, multilinerows is "3", other bools false, other ints 0,
            /// anything else null; since the caller passes an object, the is-checks test the boxed
            /// runtime type.
            /// </summary>
            private T GetDefaultAttributeValue<T>(string attributeNameLower, T valueOfGenericType)
            {
                if (attributeNameLower == "visible")
                {
                    if (!(valueOfGenericType is bool))
                    {
                        throw new ArgumentException($"Generic type {nameof(T)} must be bool when {nameof(attributeNameLower)} is 'visible'. Type: '{typeof(T).FullName}', Value: '{valueOfGenericType}'");
                    }
                    return (T)(object)true;
                }
                else if (attributeNameLower == "multilinerows")
                {
                    if (!(valueOfGenericType is string))
                    {
                        throw new ArgumentException($"Generic type {nameof(T)} must be bool when {nameof(attributeNameLower)} is 'multilinerows'. Type: '{typeof(T).FullName}', Value: '{valueOfGenericType}'");
                    }
                    return (T)(object)"3";
                }
                else if (valueOfGenericType is bool)
                {
                    return (T)(object)false;
                }
                else if (valueOfGenericType is int)
                {
                    return (T)(object)0;
                }

                return default(T);
            }

            private bool EqualsDefaultAttributeValue<T>(string attributeNameLower, T valueOfGenericType)
            {
                // Because T is object at the call site, default(T) is null, so an empty string
                // counts as unset and is omitted, except for the exact name "selectedValue", where
                // "" differs from the null default and is written.
                if (valueOfGenericType is string stringValue && stringValue == string.Empty && attributeNameLower != "selectedValue")
                {
                    valueOfGenericType = default(T);
                }

                var defaultValue = this.GetDefaultAttributeValue(attributeNameLower, valueOfGenericType);

                if (valueOfGenericType == null)
                {
                    return defaultValue == null;
                }

                return valueOfGenericType.Equals(defaultValue);
            }

            public string GetDeserializedStringIfNotDefault()
            {
                // Values are written through their ToString, so a bool becomes "True" or "False"
                // and an int its decimal text, e.g. row 2 gives row="2".
                if (!EqualsDefaultAttributeValue(_name, _value))
                {
                    return $" {_name}=\"{_value}\"";
                }

                return string.Empty;
            }
            public override string ToString()
            {
                return $"{nameof(_name)}: {_name}, {nameof(_value)}: {_value}";
            }
        }
    }
}
