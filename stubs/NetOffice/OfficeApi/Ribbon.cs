// Stand-in for NetOffice OfficeApi.dll: the ribbon and task-pane interfaces Office calls an add-in through.
// The add-ins implement IRibbonExtensibility and ICustomTaskPaneConsumer; IRibbonUI and IRibbonControl are
// handed to them by the host (here: whoever drives the add-in).
namespace NetOffice.OfficeApi
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface ICustomTaskPaneConsumer
    {
        void CTPFactoryAvailable(object CTPFactoryInst);
    }

    public interface IRibbonUI
    {
        void Invalidate();

        void InvalidateControl(string ControlID);

        void ActivateTab(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }

        object Context { get; }

        string Tag { get; }
    }

    /// <summary>A command bar button, as handed to a click handler.</summary>
    public class CommandBarButton : COMObject
    {
    }
}
