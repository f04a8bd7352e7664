// Stand-in for NetOffice OutlookApi.dll: Outlook's explorer and inspector windows and their collections.
// They keep what is set; their events are raised by whoever drives the stand-in.
namespace NetOffice.OutlookApi
{
    public delegate void ExplorerEvents_10_ActivateEventHandler();

    public delegate void ExplorerEvents_10_DeactivateEventHandler();

    public delegate void ExplorerEvents_10_CloseEventHandler();

    public delegate void ExplorerEvents_10_BeforeFolderSwitchEventHandler(object NewFolder, ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeViewSwitchEventHandler(object NewView, ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeMaximizeEventHandler(ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeMinimizeEventHandler(ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeMoveEventHandler(ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeSizeEventHandler(ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeItemCopyEventHandler(ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeItemCutEventHandler(ref bool Cancel);

    public delegate void ExplorerEvents_10_BeforeItemPasteEventHandler(ref object ClipboardContent, MAPIFolder Target, ref bool Cancel);

    public delegate void Explorer_InlineResponseEventHandler(COMObject Item);

    public delegate void InspectorEvents_10_ActivateEventHandler();

    public delegate void InspectorEvents_10_DeactivateEventHandler();

    public delegate void InspectorEvents_10_CloseEventHandler();

    public class Explorers : StandInCollection<Explorer>
    {
        public event Explorers_NewExplorerEventHandler NewExplorerEvent;
    }

    public class _Explorer : COMObject
    {
        /// <summary>The item being answered inline in the reading pane, as set.</summary>
        public object ActiveInlineResponse { get; set; }

        public object ActiveInlineResponseWordEditor { get; set; }

        public void Activate()
        {
        }
    }

    public class Explorer : _Explorer
    {
        public event ExplorerEvents_10_ActivateEventHandler ActivateEvent;

        public event ExplorerEvents_10_DeactivateEventHandler DeactivateEvent;

        public event ExplorerEvents_10_CloseEventHandler CloseEvent;

        public event ExplorerEvents_10_BeforeFolderSwitchEventHandler BeforeFolderSwitchEvent;

        public event ExplorerEvents_10_BeforeViewSwitchEventHandler BeforeViewSwitchEvent;

        public event ExplorerEvents_10_BeforeMaximizeEventHandler BeforeMaximizeEvent;

        public event ExplorerEvents_10_BeforeMinimizeEventHandler BeforeMinimizeEvent;

        public event ExplorerEvents_10_BeforeMoveEventHandler BeforeMoveEvent;

        public event ExplorerEvents_10_BeforeSizeEventHandler BeforeSizeEvent;

        public event ExplorerEvents_10_BeforeItemCopyEventHandler BeforeItemCopyEvent;

        public event ExplorerEvents_10_BeforeItemCutEventHandler BeforeItemCutEvent;

        public event ExplorerEvents_10_BeforeItemPasteEventHandler BeforeItemPasteEvent;

        public event Explorer_InlineResponseEventHandler InlineResponseEvent;
    }

    public class Inspectors : StandInCollection<Inspector>
    {
        public event Inspectors_NewInspectorEventHandler NewInspectorEvent;
    }

    public class _Inspector : COMObject
    {
        /// <summary>The item shown, as set.</summary>
        public object CurrentItem { get; set; }

        /// <summary>The Word document the item is edited in, as set.</summary>
        public object WordEditor { get; set; }

        public bool IsWordMail()
        {
            return WordEditor != null;
        }

        public void Activate()
        {
        }
    }

    public class Inspector : _Inspector
    {
        public event InspectorEvents_10_ActivateEventHandler ActivateEvent;

        public event InspectorEvents_10_DeactivateEventHandler DeactivateEvent;

        public event InspectorEvents_10_CloseEventHandler CloseEvent;
    }
}
