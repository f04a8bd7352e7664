using System;
using NetOffice;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

namespace JalneTro.AddIn.Shared.RibbonFactory
{
    public interface IRegisterRibbonViewModel
    {
        void RegisterTaskPanes(Register register);

        void RegisterCallback(Invoker invoker);
    }

    public interface IRibbonViewModel
    {
        /// <summary>
        /// Settable so the ribbon can hand over its UI object once it has loaded.
        /// </summary>
        global::NetOffice.OfficeApi.IRibbonUI RibbonUi { get; set; }

        System.Globalization.CultureInfo UICulture { get; }
    }

    public delegate IRibbonInvoker Invoker();

    /// <summary>
    /// Builds the control lazily through controlFactory and places it in a pane hosted by
    /// taskPaneHostType. Dock, width and height set where the pane sits and how large it is.
    /// </summary>
    public delegate ICustomTaskPane Register(Func<System.Windows.UIElement> controlFactory, string title,
        Type taskPaneHostType, MsoCTPDockPosition dock, int width, int height);

    public interface IRibbonInvoker
    {
        COMObject View { get; }

        System.Globalization.CultureInfo UICulture { get; }

        /// <summary>
        /// Callbacks are keyed by control id and method name. TryInvoke returns false when no
        /// callback matches that pair, nor, for a numbered id such as "CustomStyles-3", the id
        /// before its last '-'.
        /// </summary>
        IRibbonInvoker AddCallback(string id, string method, Func<RibbonFactoryActionArgs, object> callback);

        /// <summary>
        /// The result is valid only when the method returns true.
        /// </summary>
        bool TryInvoke(string id, string method, string tag, object parameter, out object result);

        bool CanInvoke(string id, string method);
    }
}
