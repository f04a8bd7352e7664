using System;
using System.Reflection;
using NetOffice;
using NetOffice.WordApi;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// Word members that NetOffice does not pass on as Word expects them (omitted arguments sent as
    /// null, members Word only offers late bound); they are called late bound, as VBA calls them.
    /// </summary>
    public static class NetOfficeBugfix
    {
        /// <summary>
        /// ContentControl.SetPlaceholderText; null arguments are left out.
        /// </summary>
        public static void SetPlaceholderTextBugfix(ContentControl contentControl, COMObject buildingBlock, COMObject range, string text)
        {
            contentControl.InvokeMember("SetPlaceholderText", BindingFlags.InvokeMethod,
                buildingBlock?.UnderlyingObject ?? Type.Missing,
                range?.UnderlyingObject ?? Type.Missing,
                (object)text ?? Type.Missing);
        }

        /// <summary>
        /// ParagraphFormat.TabIndent: indents by count tab stops, outdents when negative.
        /// </summary>
        public static void TabIndentBugfix(ParagraphFormat paragraphFormat, int count)
        {
            paragraphFormat.InvokeMember("TabIndent", BindingFlags.InvokeMethod, (short)count);
        }

        /// <summary>
        /// The file name the Save As dialog (wdDialogFileSaveAs) proposes.
        /// </summary>
        public static void FileSaveAsDialogSetNameBugfix(this Dialog dialog, string name)
        {
            dialog.InvokeMember("Name", BindingFlags.SetProperty, name);
        }
    }
}
