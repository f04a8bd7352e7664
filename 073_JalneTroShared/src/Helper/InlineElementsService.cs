/*
 * Attached property for TextBlock that turns a string into inline content in which only <Bold> and
 * </Bold> act as markup. Setting InlineText escapes every XML-special character, drops characters
 * outside a fixed range, restores the two Bold tags, wraps the result in a XAML Span and parses
 * it. If parsing fails, the original text is shown as one plain Run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Xml;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Special service to transform a string into inline WPF-styled text.
    /// </summary>
    /// <remarks>
    /// Adapted from Stack Overflow (http://stackoverflow.com/q/15424584) for .NET 4.5
    /// </remarks>
    public class InlineElementsService : DependencyObject
    {
        public static readonly DependencyProperty InlineTextProperty = DependencyProperty.RegisterAttached("InlineText", typeof(string), typeof(InlineElementsService), new PropertyMetadata(null, OnContentPropertyChanged));

        public static string GetInlineText(TextBlock element)
        {
            return element != null ? element.GetValue(InlineTextProperty) as string : string.Empty;
        }

        public static void SetInlineText(TextBlock element, string value)
        {
            element?.SetValue(InlineTextProperty, value);
        }

        /// Allowed unicode ranges from https://stackoverflow.com/a/11822344 with some changes (the ranges >= 253 have been changed to the smaller ones shown here:
        /// #x9 | #xA | #xD | [#x20-#xFF] | [#x100-#xD7FF] | [#xE000-#xFFFD]
        public static string RemoveTroublesomeCharacters(string inString)
        {
            if (inString == null) return null;

            StringBuilder newString = new StringBuilder(inString.Length);
            for(int i = 0; i < inString.Length; i++)
            {
                char currentChar = inString[i];
                // Keeps codes 32 through 252 plus tab, LF and CR and drops all others, so 'é'
                // (233) stays while 'ÿ' (255) and other control characters vanish.
                if ((currentChar < 253 && currentChar > 31) || (currentChar == '\t' || currentChar == '\n' || currentChar == '\r'))
                {
                    newString.Append(currentChar);
                }
            }

            return newString.ToString();
        }

        const string SpanXAML = "<Span xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" >{0}</Span>";

        // Logic for transforming Text into inline elements that can be bound to a TextBlock
        private static void OnContentPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var textBlock = obj as TextBlock;
            // A null new value leaves the existing inlines as they are; only a non-null string
            // replaces them.
            if (textBlock != null && e.NewValue != null)
            {
                textBlock.Inlines.Clear();

                Span span = null;
                string text = e.NewValue as string;
                // Escaping first makes every '<', '>' and '&' literal, so after the next steps "a
                // <Bold>b</Bold> & c" becomes "a <Bold>b</Bold> &amp; c" and only the Bold tags
                // are parsed as XAML.
                String allContent = SecurityElement.Escape(text);
                allContent = RemoveTroublesomeCharacters(allContent);
                allContent = allContent.Replace("&lt;Bold&gt;", "<Bold>").Replace("&lt;/Bold&gt;", "</Bold>");
                allContent = string.Format(SpanXAML, allContent);
                StringReader stringReader = new System.IO.StringReader(allContent);
                XmlReader xmlReader = XmlReader.Create(stringReader);
                try
                {
                    // Unbalanced Bold tags, such as an opening tag without a closing one, make
                    // this throw and lead to the plain-text fallback below.
                    span = XamlReader.Load(xmlReader) as Span;
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                    span = new Span();
                    // The fallback uses the original unescaped text, so any Bold tags appear
                    // literally.
                    span.Inlines.Add(new Run() { Text = text });
                }
                xmlReader.Close();
                stringReader.Close();

                textBlock.Inlines.Add(span);
            }
        }
    }
}
