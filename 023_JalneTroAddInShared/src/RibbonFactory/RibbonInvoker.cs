using System;
using System.Collections.Generic;
using System.Globalization;
using NetOffice;

namespace JalneTro.AddIn.Shared.RibbonFactory
{
    /// <summary>
    /// The ribbon callbacks of one view model, keyed by control id and method name.
    /// </summary>
    internal class RibbonInvoker : IRibbonInvoker
    {
        private readonly Dictionary<Tuple<string, string>, Func<RibbonFactoryActionArgs, object>> callbacks =
            new Dictionary<Tuple<string, string>, Func<RibbonFactoryActionArgs, object>>();
        private readonly IRibbonViewModel viewModel;

        public RibbonInvoker(IRibbonViewModel viewModel, COMObject view)
        {
            this.viewModel = viewModel;
            View = view;
        }

        public COMObject View { get; }

        public CultureInfo UICulture => viewModel.UICulture;

        public IRibbonInvoker AddCallback(string id, string method, Func<RibbonFactoryActionArgs, object> callback)
        {
            callbacks[Tuple.Create(id, method)] = callback;
            return this;
        }

        public bool TryInvoke(string id, string method, string tag, object parameter, out object result)
        {
            Func<RibbonFactoryActionArgs, object> callback;
            // Entries of dynamic menus carry a numbered id ("ProfileSelection-3") and reach the
            // callback registered under the id before the last '-'.
            if (!callbacks.TryGetValue(Tuple.Create(id, method), out callback)
                && (id == null || id.LastIndexOf('-') < 0
                    || !callbacks.TryGetValue(Tuple.Create(id.Substring(0, id.LastIndexOf('-')), method), out callback)))
            {
                result = null;
                return false;
            }

            result = callback(new RibbonFactoryActionArgs { Id = id, Method = method, Tag = tag, Parameter = parameter });
            return true;
        }

        public bool CanInvoke(string id, string method)
        {
            return callbacks.ContainsKey(Tuple.Create(id, method));
        }
    }
}
