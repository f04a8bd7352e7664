public static partial class ScriptToCustomDataPart
{
  /// <summary>
  /// Writes one CustomDataNode element typed LabelNode to runtime.Output. It writes the attributes
  /// first, then whatever comes of passing type and content to aj, then the closing tag. Navigator
  /// parameters are read through Value, so each must be non-null. The string parameters row,
  /// column, columnSpan and tooltip must also be non-null, since their Length is read. Unlike z, ab
  /// and ac, it writes no Tracked attribute, and it has no alternate element format.
  /// </summary>
  private static void y(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator id, System.Xml.XPath.XPathNavigator label, System.Xml.XPath.XPathNavigator content, System.Xml.XPath.XPathNavigator locked, string row, string column, string columnSpan, System.Xml.XPath.XPathNavigator visible, string tooltip)
  {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("CustomDataNode");
    // The xsi:type attribute is written with an explicit prefix and the XML Schema instance
    // namespace, so the output carries that binding. The other attributes are plain local names
    // with no namespace.
    output.WriteStartAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
    output.WriteStringUnchecked("LabelNode");
    output.WriteEndAttribute();
    output.WriteStartAttributeUnchecked("Id");
    // Id, Locked and Label are always written, even when a navigator's string value is empty, so
    // the element always carries these three attributes.
    output.WriteStringUnchecked(id.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Locked");
    output.WriteStringUnchecked(locked.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Label");
    output.WriteStringUnchecked(label.Value);
    output.WriteEndAttributeUnchecked();
    // Layout attributes are optional: an empty string drops the attribute rather than writing
    // Row="". For example, row "2", column "" and columnSpan "3" give Row="2" ColumnSpan="3" and
    // no Column.
    if (0 != row.Length)
    {
      output.WriteStartAttributeUnchecked("Row");
      output.WriteStringUnchecked(row);
      output.WriteEndAttributeUnchecked();
    }

    if (0 != column.Length)
    {
      output.WriteStartAttributeUnchecked("Column");
      output.WriteStringUnchecked(column);
      output.WriteEndAttributeUnchecked();
    }

    if (0 != columnSpan.Length)
    {
      output.WriteStartAttributeUnchecked("ColumnSpan");
      output.WriteStringUnchecked(columnSpan);
      output.WriteEndAttributeUnchecked();
    }

    output.WriteStartAttributeUnchecked("Visible");
    output.WriteStringUnchecked(visible.Value);
    output.WriteEndAttributeUnchecked();
    // Tooltip is written only if it holds some non-whitespace text. For example, "   " normalizes
    // to "" and is dropped, while " Hi  there " passes and is written as given, spacing kept,
    // since only the test uses the normalized form.
    if (0 != tooltip.Length && !string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(tooltip), ""))
    {
      output.WriteStartAttributeUnchecked("Tooltip");
      output.WriteStringUnchecked(tooltip);
      output.WriteEndAttributeUnchecked();
    }

    // Attributes have to come first because an element's attributes cannot follow its content;
    // anything written during the aj call lands inside this element, before its closing tag.
    System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
    System.Xml.XPath.XPathNavigator typeArg = type;
    // Starting from a default (null) sequence, CreateOrReuse builds a fresh one-item sequence
    // around content, so nothing is carried over between calls.
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    contentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contentSequence, content);
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentArg = contentSequence;
    System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
    // The last argument to aj is a one-item sequence holding an atomic value built from the empty
    // string; the 1 is passed to StringToAtomicValue as is.
    emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptySequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
    aj(runtimeArg, typeArg, contentArg, emptySequence);

    // Closes CustomDataNode, so the element stays balanced whatever the aj call wrote inside it.
    output.WriteEndElement();
  }

  /// <summary>
  /// Writes a check-box node in one of two shapes, chosen by unserializedElementFormat. Only the
  /// exact string value "true" picks the CheckBox element with lowercase attribute names; "True" or
  /// " true" do not count. Anything else gives a CustomDataNode typed CheckBoxNode with capitalized
  /// names. Both shapes pass type and content to aj before closing the element. IsInputEnabled and
  /// IsChecked appear only in the CustomDataNode shape.
  /// </summary>
  private static void z(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator id, System.Xml.XPath.XPathNavigator label, System.Xml.XPath.XPathNavigator content, System.Xml.XPath.XPathNavigator locked, System.Xml.XPath.XPathNavigator tracked, System.Xml.XPath.XPathNavigator isChecked, string row, string column, string columnSpan, System.Xml.XPath.XPathNavigator visible, string tooltip, string isInputEnabled, System.Xml.XPath.XPathNavigator unserializedElementFormat)
  {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    // The sequences are declared up front and each branch fills its own pair, so the branch taken
    // never works with a sequence built by the other one.
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence elementContentSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    System.Xml.Xsl.Runtime.XmlQueryItemSequence elementEmptySequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
    if (!string.Equals(unserializedElementFormat.Value, "true"))
    {
      output.WriteStartElementLocalName("CustomDataNode");
      output.WriteStartAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
      output.WriteStringUnchecked("CheckBoxNode");
      output.WriteEndAttribute();
      output.WriteStartAttributeUnchecked("Id");
      output.WriteStringUnchecked(id.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("Locked");
      output.WriteStringUnchecked(locked.Value);
      output.WriteEndAttributeUnchecked();
      // Tracked is written unconditionally, after Locked and before Label, and the attributes
      // reach the output in the order they are written here.
      output.WriteStartAttributeUnchecked("Tracked");
      output.WriteStringUnchecked(tracked.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("Label");
      output.WriteStringUnchecked(label.Value);
      output.WriteEndAttributeUnchecked();
      if (0 != row.Length)
      {
        output.WriteStartAttributeUnchecked("Row");
        output.WriteStringUnchecked(row);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != column.Length)
      {
        output.WriteStartAttributeUnchecked("Column");
        output.WriteStringUnchecked(column);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != columnSpan.Length)
      {
        output.WriteStartAttributeUnchecked("ColumnSpan");
        output.WriteStringUnchecked(columnSpan);
        output.WriteEndAttributeUnchecked();
      }

      // IsInputEnabled appears only when the string is exactly "true", so its written value is
      // always "true". Values such as "false", "" or "True" drop the attribute instead of writing
      // a different value.
      if (0 != isInputEnabled.Length && string.Equals(isInputEnabled, "true"))
      {
        output.WriteStartAttributeUnchecked("IsInputEnabled");
        output.WriteStringUnchecked(isInputEnabled);
        output.WriteEndAttributeUnchecked();
      }

      output.WriteStartAttributeUnchecked("Visible");
      output.WriteStringUnchecked(visible.Value);
      output.WriteEndAttributeUnchecked();
      // IsChecked comes from a navigator and is always written after Visible, whatever its string
      // value.
      output.WriteStartAttributeUnchecked("IsChecked");
      output.WriteStringUnchecked(isChecked.Value);
      output.WriteEndAttributeUnchecked();
      if (0 != tooltip.Length && !string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(tooltip), ""))
      {
        output.WriteStartAttributeUnchecked("Tooltip");
        output.WriteStringUnchecked(tooltip);
        output.WriteEndAttributeUnchecked();
      }

      System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
      System.Xml.XPath.XPathNavigator typeArg = type;
      contentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contentSequence, content);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentArg = contentSequence;
      emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptySequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
      aj(runtimeArg, typeArg, contentArg, emptySequence);

      output.WriteEndElement();
    }
    else
    {
      // This shape writes no xsi:type attribute; the element name itself carries the kind, and the
      // attribute names switch to lowercase.
      output.WriteStartElementLocalName("CheckBox");
      output.WriteStartAttributeUnchecked("id");
      output.WriteStringUnchecked(id.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("locked");
      output.WriteStringUnchecked(locked.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("tracked");
      output.WriteStringUnchecked(tracked.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("label");
      output.WriteStringUnchecked(label.Value);
      output.WriteEndAttributeUnchecked();
      if (0 != row.Length)
      {
        output.WriteStartAttributeUnchecked("row");
        output.WriteStringUnchecked(row);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != column.Length)
      {
        output.WriteStartAttributeUnchecked("column");
        output.WriteStringUnchecked(column);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != columnSpan.Length)
      {
        output.WriteStartAttributeUnchecked("columnSpan");
        output.WriteStringUnchecked(columnSpan);
        output.WriteEndAttributeUnchecked();
      }

      // This shape leaves out IsInputEnabled and IsChecked entirely, even when callers supply
      // them.
      output.WriteStartAttributeUnchecked("visible");
      output.WriteStringUnchecked(visible.Value);
      output.WriteEndAttributeUnchecked();
      if (0 != tooltip.Length && !string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(tooltip), ""))
      {
        // Tooltip keeps its capitalized name here, unlike this shape's other attributes, and uses
        // the same non-whitespace test as the other shape.
        output.WriteStartAttributeUnchecked("Tooltip");
        output.WriteStringUnchecked(tooltip);
        output.WriteEndAttributeUnchecked();
      }

      System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
      System.Xml.XPath.XPathNavigator typeArg = type;
      // Builds this branch's own sequences; the content and empty-string arguments handed to aj
      // are the same kind as in the other shape.
      elementContentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(elementContentSequence, content);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentArg = elementContentSequence;
      elementEmptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(elementEmptySequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
      aj(runtimeArg, typeArg, contentArg, elementEmptySequence);

      output.WriteEndElement();
    }
  }

  /// <summary>
  /// Writes either a CustomDataNode typed TextNode or, when unserializedElementFormat's value is
  /// exactly "true", an Image element with lowercase attribute names. Both shapes carry id, locked,
  /// label, the optional row, column and columnSpan, and visible. Both then hand type and content
  /// to aj inside the element. There is no tooltip parameter, so neither shape ever has a Tooltip
  /// attribute, and neither writes Tracked.
  /// </summary>
  private static void aa(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator id, System.Xml.XPath.XPathNavigator label, System.Xml.XPath.XPathNavigator content, System.Xml.XPath.XPathNavigator locked, string row, string column, string columnSpan, System.Xml.XPath.XPathNavigator visible, System.Xml.XPath.XPathNavigator unserializedElementFormat)
  {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    System.Xml.Xsl.Runtime.XmlQueryItemSequence emptySequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence elementContentSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    System.Xml.Xsl.Runtime.XmlQueryItemSequence elementEmptySequence = default(System.Xml.Xsl.Runtime.XmlQueryItemSequence);
    if (!string.Equals(unserializedElementFormat.Value, "true"))
    {
      output.WriteStartElementLocalName("CustomDataNode");
      if (!string.Equals(unserializedElementFormat.Value, "true"))
      {
        // This code is reached only when the outer test held, so the CustomDataNode shape always
        // gets xsi:type="TextNode".
        output.WriteStartAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
        output.WriteStringUnchecked("TextNode");
        output.WriteEndAttribute();
      }

      output.WriteStartAttributeUnchecked("Id");
      output.WriteStringUnchecked(id.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("Locked");
      output.WriteStringUnchecked(locked.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("Label");
      output.WriteStringUnchecked(label.Value);
      output.WriteEndAttributeUnchecked();
      // As in the other writers, an empty layout string omits its attribute, and a null one would
      // throw when Length is read.
      if (0 != row.Length)
      {
        output.WriteStartAttributeUnchecked("Row");
        output.WriteStringUnchecked(row);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != column.Length)
      {
        output.WriteStartAttributeUnchecked("Column");
        output.WriteStringUnchecked(column);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != columnSpan.Length)
      {
        output.WriteStartAttributeUnchecked("ColumnSpan");
        output.WriteStringUnchecked(columnSpan);
        output.WriteEndAttributeUnchecked();
      }

      output.WriteStartAttributeUnchecked("Visible");
      output.WriteStringUnchecked(visible.Value);
      output.WriteEndAttributeUnchecked();
      System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
      System.Xml.XPath.XPathNavigator typeArg = type;
      contentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contentSequence, content);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentArg = contentSequence;
      emptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(emptySequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
      aj(runtimeArg, typeArg, contentArg, emptySequence);

      output.WriteEndElement();
    }
    else
    {
      // The Image shape carries the same data as the TextNode shape but has no xsi:type, and it
      // names its attributes id, locked, label, row, column, columnSpan and visible.
      output.WriteStartElementLocalName("Image");
      output.WriteStartAttributeUnchecked("id");
      output.WriteStringUnchecked(id.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("locked");
      output.WriteStringUnchecked(locked.Value);
      output.WriteEndAttributeUnchecked();
      output.WriteStartAttributeUnchecked("label");
      output.WriteStringUnchecked(label.Value);
      output.WriteEndAttributeUnchecked();
      if (0 != row.Length)
      {
        output.WriteStartAttributeUnchecked("row");
        output.WriteStringUnchecked(row);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != column.Length)
      {
        output.WriteStartAttributeUnchecked("column");
        output.WriteStringUnchecked(column);
        output.WriteEndAttributeUnchecked();
      }

      if (0 != columnSpan.Length)
      {
        output.WriteStartAttributeUnchecked("columnSpan");
        output.WriteStringUnchecked(columnSpan);
        output.WriteEndAttributeUnchecked();
      }

      output.WriteStartAttributeUnchecked("visible");
      output.WriteStringUnchecked(visible.Value);
      output.WriteEndAttributeUnchecked();
      System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
      System.Xml.XPath.XPathNavigator typeArg = type;
      // Passes aj the same kind of arguments as the other branch, built into this branch's own
      // sequences.
      elementContentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(elementContentSequence, content);
      System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentArg = elementContentSequence;
      elementEmptySequence = System.Xml.Xsl.Runtime.XmlQueryItemSequence.CreateOrReuse(elementEmptySequence, System.Xml.Xsl.Runtime.XmlILStorageConverter.StringToAtomicValue("", 1, runtime));
      aj(runtimeArg, typeArg, contentArg, elementEmptySequence);

      output.WriteEndElement();
    }
  }

  /// <summary>
  /// Writes a CustomDataNode typed DateTimeNode. Besides the shared identity and layout attributes,
  /// it writes Tracked, an optional Tooltip, an optional IsNowDefault, and always DateFormat and
  /// Calendar. When isNowDefault is exactly "true", the element is closed with nothing passed on.
  /// Otherwise ai is called with a text fragment holding "DateTime", the type, the content and an
  /// empty string.
  /// </summary>
  private static void ab(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator id, System.Xml.XPath.XPathNavigator label, System.Xml.XPath.XPathNavigator content, System.Xml.XPath.XPathNavigator locked, System.Xml.XPath.XPathNavigator tracked, string row, string column, string columnSpan, System.Xml.XPath.XPathNavigator visible, string tooltip, string isNowDefault, string dateformat, string calendar)
  {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("CustomDataNode");
    output.WriteStartAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
    output.WriteStringUnchecked("DateTimeNode");
    output.WriteEndAttribute();
    output.WriteStartAttributeUnchecked("Id");
    output.WriteStringUnchecked(id.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Locked");
    output.WriteStringUnchecked(locked.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Tracked");
    output.WriteStringUnchecked(tracked.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Label");
    output.WriteStringUnchecked(label.Value);
    output.WriteEndAttributeUnchecked();
    if (0 != row.Length)
    {
      output.WriteStartAttributeUnchecked("Row");
      output.WriteStringUnchecked(row);
      output.WriteEndAttributeUnchecked();
    }

    if (0 != column.Length)
    {
      output.WriteStartAttributeUnchecked("Column");
      output.WriteStringUnchecked(column);
      output.WriteEndAttributeUnchecked();
    }

    if (0 != columnSpan.Length)
    {
      output.WriteStartAttributeUnchecked("ColumnSpan");
      output.WriteStringUnchecked(columnSpan);
      output.WriteEndAttributeUnchecked();
    }

    output.WriteStartAttributeUnchecked("Visible");
    output.WriteStringUnchecked(visible.Value);
    output.WriteEndAttributeUnchecked();
    if (0 != tooltip.Length && !string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(tooltip), ""))
    {
      output.WriteStartAttributeUnchecked("Tooltip");
      output.WriteStringUnchecked(tooltip);
      output.WriteEndAttributeUnchecked();
    }

    // IsNowDefault is written only for the exact value "true". The negated test below decides
    // whether content is passed on, so exactly one of the attribute and the ai call happens.
    if (0 != isNowDefault.Length && string.Equals(isNowDefault, "true"))
    {
      output.WriteStartAttributeUnchecked("IsNowDefault");
      output.WriteStringUnchecked(isNowDefault);
      output.WriteEndAttributeUnchecked();
    }

    // DateFormat and Calendar have no emptiness check, so empty strings still produce
    // DateFormat="" and Calendar="".
    output.WriteStartAttributeUnchecked("DateFormat");
    output.WriteStringUnchecked(dateformat);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Calendar");
    output.WriteStringUnchecked(calendar);
    output.WriteEndAttributeUnchecked();
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    // For example, isNowDefault "true" skips this block and leaves an element with attributes
    // only, while "false" or "" enters it and hands content to ai.
    if (0 == isNowDefault.Length || !string.Equals(isNowDefault, "true"))
    {
      System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
      // TextRtfConstruction wraps the literal "DateTime" as a text result-tree fragment navigator,
      // and its second argument is the base URI attached to it.
      System.Xml.XPath.XPathNavigator nodeTypeArg = runtime.TextRtfConstruction("DateTime", "file:///c:/Users/builder/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl");
      System.Xml.XPath.XPathNavigator typeArg = type;
      contentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contentSequence, content);
      ai(runtimeArg, nodeTypeArg, typeArg, contentSequence, "");
    }

    output.WriteEndElement();
  }

  /// <summary>
  /// Writes a CustomDataNode typed ComboBoxNode with a nested ListItems element. The attributes
  /// follow the pattern of the other writers, plus SelectedValue, always written from
  /// selectedContent, and the optional IsSearchEnabled and IsEditable flags. Inside ListItems, ag
  /// is called with type, content, keys and a sequence holding the text "1". The two
  /// WriteEndElement calls at the end close ListItems and then CustomDataNode, and must stay paired
  /// with their starts.
  /// </summary>
  private static void ac(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator id, System.Xml.XPath.XPathNavigator label, System.Xml.XPath.XPathNavigator content, System.Xml.XPath.XPathNavigator locked, System.Xml.XPath.XPathNavigator tracked, string row, string column, string columnSpan, System.Xml.XPath.XPathNavigator visible, string tooltip, string selectedContent, string keys, string isSearchEnabled, string isEditable)
  {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("CustomDataNode");
    output.WriteStartAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
    output.WriteStringUnchecked("ComboBoxNode");
    output.WriteEndAttribute();
    output.WriteStartAttributeUnchecked("Id");
    output.WriteStringUnchecked(id.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Locked");
    output.WriteStringUnchecked(locked.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Tracked");
    output.WriteStringUnchecked(tracked.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Label");
    output.WriteStringUnchecked(label.Value);
    output.WriteEndAttributeUnchecked();
    if (0 != row.Length)
    {
      output.WriteStartAttributeUnchecked("Row");
      output.WriteStringUnchecked(row);
      output.WriteEndAttributeUnchecked();
    }

    if (0 != column.Length)
    {
      output.WriteStartAttributeUnchecked("Column");
      output.WriteStringUnchecked(column);
      output.WriteEndAttributeUnchecked();
    }

    if (0 != columnSpan.Length)
    {
      output.WriteStartAttributeUnchecked("ColumnSpan");
      output.WriteStringUnchecked(columnSpan);
      output.WriteEndAttributeUnchecked();
    }

    output.WriteStartAttributeUnchecked("Visible");
    output.WriteStringUnchecked(visible.Value);
    output.WriteEndAttributeUnchecked();
    if (0 != tooltip.Length && !string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(tooltip), ""))
    {
      output.WriteStartAttributeUnchecked("Tooltip");
      output.WriteStringUnchecked(tooltip);
      output.WriteEndAttributeUnchecked();
    }

    // SelectedValue is always present, written as SelectedValue="" when selectedContent is empty.
    output.WriteStartAttributeUnchecked("SelectedValue");
    output.WriteStringUnchecked(selectedContent);
    output.WriteEndAttributeUnchecked();
    // Each flag is written only when it is exactly "true". For example, isSearchEnabled "true"
    // with isEditable "false" gives IsSearchEnabled="true" and no IsEditable.
    if (0 != isSearchEnabled.Length && string.Equals(isSearchEnabled, "true"))
    {
      output.WriteStartAttributeUnchecked("IsSearchEnabled");
      output.WriteStringUnchecked(isSearchEnabled);
      output.WriteEndAttributeUnchecked();
    }

    if (0 != isEditable.Length && string.Equals(isEditable, "true"))
    {
      output.WriteStartAttributeUnchecked("IsEditable");
      output.WriteStringUnchecked(isEditable);
      output.WriteEndAttributeUnchecked();
    }

    // Opening ListItems ends CustomDataNode's attribute list, so every CustomDataNode attribute
    // has to be written above this line.
    output.WriteStartElementLocalName("ListItems");
    System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
    System.Xml.XPath.XPathNavigator typeArg = type;
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    contentSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(contentSequence, content);
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence contentArg = contentSequence;
    string keysArg = keys;
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence startSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    // The last argument to ag is a one-item sequence wrapping a text fragment whose string value
    // is "1".
    startSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(startSequence, runtime.TextRtfConstruction("1", "file:///c:/Users/builder/Dev/Source/Repos/JalneTro/JalneTro.Shared/Stylesheet/CustomXmlPart.xsl"));
    ag(runtimeArg, typeArg, contentArg, keysArg, startSequence);

    // The first end closes ListItems, and the second closes CustomDataNode.
    output.WriteEndElement();
    output.WriteEndElement();
  }

  /// <summary>
  /// Writes a Bookmark element with an id, a name, an optional update attribute, and a Snippets
  /// child whose content comes from af given the snippets node and type. name and update arrive as
  /// lists, but only their first entry is read. Extra entries are ignored, and an empty list counts
  /// as an empty string.
  /// </summary>
  private static void ad(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator id, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> name, System.Collections.Generic.IList<System.Xml.XPath.XPathNavigator> update, System.Xml.XPath.XPathNavigator snippets)
  {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("Bookmark");
    output.WriteStartAttributeUnchecked("id");
    output.WriteStringUnchecked(id.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("name");
    System.Xml.Xsl.Runtime.XmlQueryOutput nameOutput = output;
    // The index starts at -1 and is incremented before use, so it reads entry 0; with an empty
    // name list the result is name="".
    int nameIndex = -1;
    nameIndex++;
    nameOutput.WriteStringUnchecked(nameIndex >= name.Count ? "" : name[nameIndex].Value);
    output.WriteEndAttributeUnchecked();
    // update is written only when the list is non-empty and its first value has non-whitespace
    // text. A first value of "  " drops the attribute, while " v1 " is written unchanged, spaces
    // included.
    if (0 != update.Count)
    {
      int updateIndex = -1;
      updateIndex++;
      if (!string.Equals(System.Xml.Xsl.Runtime.XsltFunctions.NormalizeSpace(updateIndex >= update.Count ? "" : update[updateIndex].Value), ""))
      {
        output.WriteStartAttributeUnchecked("update");
        System.Xml.Xsl.Runtime.XmlQueryOutput updateOutput = output;
        // A fresh index reads the value again and lands on the same first entry that the test
        // above checked.
        int updateValueIndex = -1;
        updateValueIndex++;
        updateOutput.WriteStringUnchecked(updateValueIndex >= update.Count ? "" : update[updateValueIndex].Value);
        output.WriteEndAttributeUnchecked();
      }
    }

    // Snippets must come after every Bookmark attribute, since starting a child element ends the
    // attribute list.
    output.WriteStartElementLocalName("Snippets");
    System.Xml.Xsl.Runtime.XmlQueryRuntime runtimeArg = runtime;
    System.Xml.Xsl.Runtime.XmlQueryNodeSequence snippetsSequence = default(System.Xml.Xsl.Runtime.XmlQueryNodeSequence);
    snippetsSequence = System.Xml.Xsl.Runtime.XmlQueryNodeSequence.CreateOrReuse(snippetsSequence, snippets);
    // Unlike the calls in the other writers, this one passes the node sequence before type.
    af(runtimeArg, snippetsSequence, type);
    // Closes Snippets first, then Bookmark.
    output.WriteEndElement();
    output.WriteEndElement();
  }

  /// <summary>
  /// Writes a complete CustomDataNode typed XPathNode with xsi:type, Id, XPath, Locked, Tracked,
  /// Label and Visible, in that order. It has no optional attributes and no child content, so it
  /// calls no other method and the element is closed right after Visible.
  /// </summary>
  private static void ae(System.Xml.Xsl.Runtime.XmlQueryRuntime runtime, System.Xml.XPath.XPathNavigator type, System.Xml.XPath.XPathNavigator id, System.Xml.XPath.XPathNavigator label, System.Xml.XPath.XPathNavigator locked, System.Xml.XPath.XPathNavigator tracked, System.Xml.XPath.XPathNavigator visible, string xpath)
  {
    System.Xml.Xsl.Runtime.XmlQueryOutput output = runtime.Output;
    output.WriteStartElementLocalName("CustomDataNode");
    output.WriteStartAttribute("xsi", "type", "http://www.w3.org/2001/XMLSchema-instance");
    output.WriteStringUnchecked("XPathNode");
    output.WriteEndAttribute();
    output.WriteStartAttributeUnchecked("Id");
    output.WriteStringUnchecked(id.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("XPath");
    // XPath comes straight from the string argument and is written even when empty, placed between
    // Id and Locked.
    output.WriteStringUnchecked(xpath);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Locked");
    output.WriteStringUnchecked(locked.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Tracked");
    output.WriteStringUnchecked(tracked.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Label");
    output.WriteStringUnchecked(label.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteStartAttributeUnchecked("Visible");
    output.WriteStringUnchecked(visible.Value);
    output.WriteEndAttributeUnchecked();
    output.WriteEndElement();
  }
}
