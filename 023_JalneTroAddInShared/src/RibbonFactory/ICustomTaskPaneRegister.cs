/*
 * Internal contract for attaching custom task panes: Initialize receives the host's
 * CustomTaskPaneCollection, RegisterCustomTaskPanes takes a ribbon view model and view, and events
 * report invoker registration changes.
 */
using System;
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

namespace JalneTro.AddIn.Shared.RibbonFactory
{
    internal interface ICustomTaskPaneRegister
    {
        event EventHandler<InvokerRegisterEventArgs> RegisterInvoker;

        event EventHandler<InvokerRegisterEventArgs> UnregisterInvoker;

        void Initialize(CustomTaskPaneCollection customTaskPaneCollection);

        void RegisterCustomTaskPanes(IRibbonViewModel ribbonViewModel, COMObject view);
    }
}
