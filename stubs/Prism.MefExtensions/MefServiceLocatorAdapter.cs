// Stand-in for Prism 4 (Microsoft.Practices.Prism.MefExtensions), which no registry serves: MefServiceLocatorAdapter.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// The service locator over a MEF container: a type or contract name resolves to its one export.
    /// </summary>
    internal sealed class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer container;

        public MefServiceLocatorAdapter(CompositionContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            var exports = this.container.GetExports(serviceType, null, key).ToList();
            if (exports.Count == 0)
            {
                throw new ImportCardinalityMismatchException("No export was found for " + (key ?? serviceType.FullName) + ".");
            }

            return exports.Single().Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return this.container.GetExports(serviceType, null, null).Select(e => e.Value).ToList();
        }
    }
}
