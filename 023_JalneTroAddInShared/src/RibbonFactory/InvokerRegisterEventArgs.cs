using System;

namespace JalneTro.AddIn.Shared.RibbonFactory
{
    public class InvokerRegisterEventArgs : EventArgs
    {
        public InvokerRegisterEventArgs(IRibbonInvoker invoker)
        {
            Invoker = invoker;
        }

        public IRibbonInvoker Invoker { get; }
    }
}
