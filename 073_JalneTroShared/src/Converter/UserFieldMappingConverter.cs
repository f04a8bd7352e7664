/*
 * Maps user fields through an XSLT that is loaded once. BuildMappingSource wraps key/value pairs
 * as ConvertUserFields/UserFields elements. Convert or ConvertWithMultiKeys then appends a mapping
 * element under the root, transforms the tree, parses the output and flattens every descendant
 * element into a pair of lowercased name and value. Missing arguments and exceptions both give an
 * empty result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Xsl;

namespace JalneTro.Shared.Converter
{
    public static class UserFieldMappingConverter
    {
        static readonly XslCompiledTransform Transformer;

        static UserFieldMappingConverter()
        {
            Transformer = new XslCompiledTransform();
            Transformer.Load(System.Xml.XmlReader.Create(JalneTro.Shared.Stylesheet.ContentInStylesheetLoader.GetStreamFor("UserFieldMappingConverter.xsl")));
        }
        
        /// <summary>
        /// Each key becomes an element name, so it must be a valid XML name or XElement throws. For
        /// example, ("Title","Dr") becomes &lt;Title&gt;Dr&lt;/Title&gt; under UserFields.
        /// </summary>
        public static XDocument BuildMappingSource(List<KeyValuePair<string, string>> input)
        {
            var source = new XDocument(new XElement("ConvertUserFields"));

            var root = new XElement("UserFields");
            source.Root.Add(root);

            foreach (var tuple in input)
            {
                var xElement = new XElement(tuple.Key, tuple.Value);
                root.Add(xElement);
            }

            return source;
        }

        public static Dictionary<string, string> Convert(XDocument input, XElement mapping)
        {
            if (input == null || mapping == null || input.Root == null)
            {
                return new Dictionary<string, string>();
            }

            try
            {
                // add mapping as child to input
                input.Root.Add(mapping);

                var arguments = new XsltArgumentList();

                var enhancedListBuilder = new StringWriter();
                Transformer.Transform(input.CreateReader(), arguments, enhancedListBuilder);

                var enhancedListString = enhancedListBuilder.ToString();
                var enhancedList = XDocument.Parse(enhancedListString);
                // Descendants skips the output root but includes nested elements, and a parent's
                // Value joins the text of all its children. Names that collide after lowercasing,
                // such as "Title" and "title", make ToDictionary throw; the catch below turns this
                // into an empty dictionary.
                return enhancedList.Descendants().ToDictionary(t => t.Name.LocalName.ToLower(), t => t.Value);
            }
            catch (Exception ex)
            {
                Trace.TraceError("UserFieldMappingConverter exception: {0}", ex.ToString());
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Does the same as Convert, but returns a list. This keeps names that collide after
        /// lowercasing, and keeps them in document order, so repeated keys do not make the whole
        /// result empty.
        /// </summary>
        public static List<Tuple<string, string>> ConvertWithMultiKeys(XDocument input, XElement mapping)
        {
            if (input == null || mapping == null || input.Root == null)
            {
                return new List<Tuple<string, string>>();
            }

            try
            {
                // add mapping as child to input
                input.Root.Add(mapping);

                var arguments = new XsltArgumentList();

                var enhancedListBuilder = new StringWriter();
                Transformer.Transform(input.CreateReader(), arguments, enhancedListBuilder);

                var enhancedListString = enhancedListBuilder.ToString();
                var enhancedList = XDocument.Parse(enhancedListString);
                var result = new List<Tuple<string, string>>();
                foreach (var element in enhancedList.Descendants())
                {
                    result.Add(new Tuple<string, string>( element.Name.LocalName.ToLower(), element.Value ));
                }
                return result;
            }
            catch (Exception ex)
            {
                Trace.TraceError("UserFieldMappingConverter exception: {0}", ex.ToString());
                return new List<Tuple<string, string>>();
            }
        }
    }
}
