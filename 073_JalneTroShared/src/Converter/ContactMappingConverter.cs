/*
 * Maps an arbitrary XML document to a ContactList. The mapping element is appended under the
 * input's root, the combined tree is run through a stylesheet loaded once from an embedded
 * resource, and the output is deserialized. If an argument is missing or anything throws, the
 * result is an empty ContactList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Xsl;
using JalneTro.Shared.Contact;
using JalneTro.Shared.Helper;

namespace JalneTro.Shared.Converter
{
    public static class ContactMappingConverter
    {
        static readonly XslCompiledTransform Transformer;

        static ContactMappingConverter()
        {
            Transformer = new XslCompiledTransform();
            // The stylesheet is an embedded resource of this assembly, so its resource name must
            // match the file's namespace-qualified path.
            Transformer.SafeLoadWithEmbeddedImportFiles(System.Xml.XmlReader.Create(typeof(ContactMappingConverter).Assembly.GetManifestResourceStream("JalneTro.Shared.Converter.ContactMappingConverter.xsl")));
        }

        public static ContactList Convert(XDocument input, XElement mapping, Dictionary<string, object> parameters = null)
        {
            if (input == null || mapping == null || input.Root == null)
            {
                return new ContactList();
            }

            // The input document is changed: it keeps the mapping child after the call, so passing
            // the same document twice gives the stylesheet two mapping elements.
            try
            {
                // add mapping as child to input
                input.Root.Add(mapping);

                var arguments = new XsltArgumentList();
                // Registers an extension object under this URN so that the stylesheet can call its
                // functions. A stylesheet calling that namespace needs this registration.
                arguments.AddExtensionObject("urn:JalneTro.ScriptFunctions", new System.Xml.Xsl.CompiledQuery.Script1());
                parameters?.ToList().ForEach(x => arguments.AddParam(x.Key, string.Empty, x.Value));

                var enhancedListBuilder = new StringWriter();
                Transformer.Transform(input.CreateReader(), arguments, enhancedListBuilder);

                return enhancedListBuilder.ToString().DeserializeNotStrict<ContactList>();
            }
            catch (Exception ex)
            {
                // The error is only traced; callers cannot tell a failure apart from a mapping
                // that found no contacts.
                Trace.TraceError("ContactMappingConverter exception: {0}", ex.ToString());
				return new ContactList();
            }
        }
    }
}
