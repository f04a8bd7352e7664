using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows.Markup;
using JalneTro.Shared.Resources;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Provides access to localization resources of key(s) specified by type and property path. 
    /// </summary>
    /// <remarks>
    /// Adapted from Stack Overflow (http://stackoverflow.com/q/1781361) for .NET 4.5
    /// </remarks>
    /// <example>
    /// &lt;TextBox Text="{Controls:StaticExt File:i18nResource.Apply, Resources.Shared.StringResources}"/&gt;
    /// </example>
    public class StaticExtension : MarkupExtension
    {
        private readonly Type staticType;
        private readonly PropertyInfo[] propertyPath;
    
        /// <summary>
        /// The path is resolved once, here. Type.GetType needs an assembly-qualified name for types
        /// outside this assembly and mscorlib; a type or property that cannot be found surfaces as
        /// a NullReferenceException in the loop.
        /// </summary>
        public StaticExtension(string type, string propertyPath)
        {
            string[] typeParts = propertyPath.Split('.');
    
            this.staticType = Type.GetType(type);
    
            Type propertyType = this.staticType;
            this.propertyPath = new PropertyInfo[typeParts.Length];
            for (int i = 0; i < typeParts.Length; i++)
            {
                // Only public properties are found. The first must be static, because ProvideValue
                // reads it with a null target.
                PropertyInfo pi = propertyType.GetProperty(typeParts[i]);
                propertyType = pi.PropertyType;
                this.propertyPath[i] = pi;
            }
        }
    
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            object result = null;
            foreach (PropertyInfo pi in this.propertyPath)
            {
                // Values are read on every call, so the current value at that moment is returned.
                result = pi.GetValue(result, null);
            }
            return result;
        }
    }
}
