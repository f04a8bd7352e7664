// Stand-in for NetOffice OfficeApi.dll: Office's file dialog. No dialog is shown here: Show answers 0 (cancelled).
namespace NetOffice.OfficeApi
{
    public class FileDialog : COMObject
    {
        public bool AllowMultiSelect { get; set; }

        public string InitialFileName { get; set; }

        /// <summary>-1 would be OK; nothing can be chosen without Office, so 0 (cancel).</summary>
        public int Show()
        {
            return 0;
        }

        public void Execute()
        {
        }
    }
}
