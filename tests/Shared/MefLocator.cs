using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace JalneTro
{
    /// <summary>
    /// The service locator over a MEF container, as the client's bootstrapper sets it, for tests that compose parts.
    /// </summary>
    internal class MefLocator : ServiceLocatorImplBase
    {
        private readonly CompositionContainer container;

        public MefLocator(CompositionContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key) => container.GetExports(serviceType, null, key).Single().Value;

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => container.GetExports(serviceType, null, null).Select(x => x.Value);
    }
}
