/*
 * Wraps the WinJur file selection dialog, a COM object created by ProgID and called through
 * dynamic late binding, together with the XML classes its selection is read into. A caller
 * constructs the wrapper, optionally sets FileSeparator, calls Execute, reads SelectedXMLData and
 * finally calls Dispose.
 */
using System;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileSources.WinJur
{
    public class WinJurComServer : IDisposable
    {
        public static readonly string WinJurProgId = "WJCOMServices.WJCOMSFileSelectionDialog";

        readonly dynamic comServerObj;

        public WinJurComServer()
        {
            Type comServerType = Type.GetTypeFromProgID(WinJurProgId);
            // Throws NotSupportedException when the ProgID is not registered, so a constructed
            // instance always holds a COM object.
            if (comServerType == null)
                throw new NotSupportedException("WinJur Com Server is not available");

            comServerObj = Activator.CreateInstance(comServerType);
        }

        public string FileSeparator
        {
            // Both accessors use the COM member "FileSeparator"; the name is passed to the COM
            // object as written.
            get { return (string)comServerObj.FileSeparator; }
            set { comServerObj.FileSeparator = value; }
        }

        public string SelectedXMLData
        {
            // Late-bound, so the value is converted to string at run time.
            get { return comServerObj.SelectedXMLData; }
        }

            
        public string SelectedFiles
        {
            get { return comServerObj.SelectedFiles; }
        }

        public bool Execute(IntPtr hwnd, string caption, int projectNumber = 0)
        {
            // The result is cast to bool, so the COM method must return a boolean or the cast
            // throws.
            return (bool)comServerObj.Execute(hwnd, caption, projectNumber);
        }

        public void Dispose()
        {
            // FinalReleaseComObject drops every reference the runtime wrapper holds, so the
            // instance must not be used after Dispose.
            System.Runtime.InteropServices.Marshal.FinalReleaseComObject(comServerObj);
        }

    }

    #region data model



    [Serializable]
    public class WinJurDataItem
    {
        public string ProjectName
        {
            get;
            set;
        }
        public string ProjectNumber
        {
            get;
            set;
        }
        public string Mandant
        {
            get;
            set;
        }
        public string File
        {
            get;
            set;
        }
        /// <summary>
        /// Kept as text; WinJur.ConvertInput parses it into a DateTime.
        /// </summary>
        public string LogDate
        {
            get;
            set;
        }
        public string LogText
        {
            get;
            set;
        }
    }

    [Serializable]
    [System.Xml.Serialization.XmlRoot("Items")]
    public class WinJurDataRoot
    {
        [System.Xml.Serialization.XmlElement("Item")]
        public WinJurDataItem[] Items
        {
            get;
            set;
        }
    }
    #endregion
}
