using System;
using System.Linq;

namespace JalneTro.DocumentEngine.Pipeline.TemplatePipeline.Content.OpenXml
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CustomXmlPartNamespaceAttribute : Attribute
    {
        public CustomXmlPartNamespaceAttribute(string ns)
        {
            this.Namespace = ns;
        }

        /// <summary>
        /// The namespace uri under which a given type should be stored within a word file.
        /// </summary>
        public string Namespace { get; }

        /// <summary>
        /// Returns null when the type has no attribute. Inherited attributes are not considered.
        /// </summary>
        public static string GetNamespace(Type type)
        {
            return (type.GetCustomAttributes(typeof(CustomXmlPartNamespaceAttribute), false)
                        .FirstOrDefault() as CustomXmlPartNamespaceAttribute)?.Namespace;
        }

    }
}
