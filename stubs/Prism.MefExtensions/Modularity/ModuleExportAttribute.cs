// Stand-in for Prism 4 (Microsoft.Practices.Prism.MefExtensions), which no registry serves: ModuleExportAttribute.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>
    /// Exports the class as an <see cref="IModule"/> with the module's name and type as metadata;
    /// <see cref="MefBootstrapper"/> initializes each module so exported once.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        /// <summary>The module is named after the type.</summary>
        public ModuleExportAttribute(Type moduleType)
            : this(moduleType.Name, moduleType)
        {
        }

        public ModuleExportAttribute(string moduleName, Type moduleType)
            : base(typeof(IModule))
        {
            this.ModuleName = moduleName;
            this.ModuleType = moduleType;
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }
    }
}
