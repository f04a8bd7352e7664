using System;
using System.Collections.Generic;
using JalneTro.AddIn.Shared.Wpf;
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

namespace JalneTro.AddIn.Shared.RibbonFactory
{
    /// <summary>
    /// Creates the task panes and the ribbon invoker of each registered view model.
    /// </summary>
    internal class CustomTaskPaneRegister : ICustomTaskPaneRegister
    {
        private readonly Dictionary<IRibbonViewModel, List<ICustomTaskPane>> panes = new Dictionary<IRibbonViewModel, List<ICustomTaskPane>>();
        private readonly Dictionary<IRibbonViewModel, IRibbonInvoker> invokers = new Dictionary<IRibbonViewModel, IRibbonInvoker>();
        private CustomTaskPaneCollection customTaskPanes;

        public event EventHandler<InvokerRegisterEventArgs> RegisterInvoker;

        public event EventHandler<InvokerRegisterEventArgs> UnregisterInvoker;

        public void Initialize(CustomTaskPaneCollection customTaskPaneCollection)
        {
            customTaskPanes = customTaskPaneCollection;
        }

        public void RegisterCustomTaskPanes(IRibbonViewModel ribbonViewModel, COMObject view)
        {
            var registerViewModel = ribbonViewModel as IRegisterRibbonViewModel;
            if (registerViewModel == null || invokers.ContainsKey(ribbonViewModel))
            {
                return;
            }

            var invoker = new RibbonInvoker(ribbonViewModel, view);
            invokers.Add(ribbonViewModel, invoker);
            panes.Add(ribbonViewModel, new List<ICustomTaskPane>());

            registerViewModel.RegisterTaskPanes((controlFactory, title, taskPaneHostType, dock, width, height) =>
            {
                if (customTaskPanes == null)
                {
                    return null;
                }

                ICustomTaskPane pane = customTaskPanes.Add(taskPaneHostType, title, view);
                pane.DockPosition = dock;
                if (dock == MsoCTPDockPosition.msoCTPDockPositionBottom)
                {
                    pane.Height = height;
                }
                else
                {
                    pane.Width = width;
                }

                var host = pane.Control as IWpfPanelHost;
                if (host != null)
                {
                    host.Child = controlFactory();
                }

                panes[ribbonViewModel].Add(pane);
                return pane;
            });
            registerViewModel.RegisterCallback(() => invoker);

            RegisterInvoker?.Invoke(this, new InvokerRegisterEventArgs(invoker));
        }

        public void UnregisterCustomTaskPanes(IRibbonViewModel ribbonViewModel)
        {
            IRibbonInvoker invoker;
            if (!invokers.TryGetValue(ribbonViewModel, out invoker))
            {
                return;
            }

            foreach (ICustomTaskPane pane in panes[ribbonViewModel])
            {
                pane.Delete();
            }

            panes.Remove(ribbonViewModel);
            invokers.Remove(ribbonViewModel);
            UnregisterInvoker?.Invoke(this, new InvokerRegisterEventArgs(invoker));
        }
    }
}
