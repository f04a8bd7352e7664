/*
 * Declares a document function module that MEF discovers through both exports, supplying a fixed
 * identity, localized display text, the meta templates it covers and a default configuration read
 * from an embedded resource.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JalneTro.DocumentEngine.Documents;
using JalneTro.GlobalOOConnectInterfaceProvider.Resources;
using JalneTro.Shared.DocumentFunction;
using System;
using System.ComponentModel.Composition;
using System.Linq;

namespace JalneTro.GlobalOOConnectInterfaceProvider
{
    /// <summary>
    /// The export name repeats the literal held in ModuleName.
    /// </summary>
    [ModuleExport("XmlTransformer", typeof(IFunctionModule))]
    [Export(typeof(IFunctionModule))]
    public class GlobalOOConnectInterfaceProviderModule : BaseFunctionModule
    {
        private const string ModuleName = "XmlTransformer";
        /// <summary>
        /// Parsed from a constant string on each read, so the value stays the same across runs.
        /// </summary>
        public override Guid Id => Guid.Parse("6D6BC5DC-BBB2-4AF8-8490-20AD4287D63E");
        public override string Name => ModuleName;
        public override string DisplayName => Resources.Resources.DisplayName;
        public override string Description => Resources.Resources.Description;
        /// <summary>
        /// Builds a new array on every read from the directory singleton's current ids, so it
        /// covers every meta template known at that moment.
        /// </summary>
        public override Guid[] MetaTemplateIds => MetaTemplateDirectory.Instance.AllMetaTemplateIds.ToArray();
        public override string DefaultConfiguration => GetDefaultConfigurationFromResource("JalneTro.GlobalOOConnectInterfaceProvider.Configuration.defaultconfig.xml", false, null);
        public override string Version => "1.0";
    }
}
