/*
 * Imports evidence from WinJur by showing its COM file selection dialog, reading the selection
 * back as XML and turning each item into an Evidence. Both import methods create a WinJurComServer
 * and run Execute. They then deserialize SelectedXMLData into WinJurDataRoot, pass the items to
 * ConvertInput, and release the COM object in finally. Any exception along the way is swallowed
 * and yields null. Imported files are referenced by URIs with the winjur scheme, which GetFilePath
 * turns back into a path.
 */
using System;
using System.Windows.Media;
using NetOffice.WordApi;
using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
using JalneTro.AddIn.Word.OfferOfEvidence.Business;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using JalneTro.AddIn.Word.OfferOfEvidence.Data;

namespace JalneTro.AddIn.Word.OfferOfEvidence.FileSources.WinJur
{
    public class WinJur : FileSource
    {
        public override Evidence[] ImportMultipleFiles(IntPtr ownerWindow, Document target, string caption)
        {
            WinJurComServer winJur = null;
            Evidence[] retVal;

            try
            {
                winJur = new WinJurComServer();

                // When Execute returns false nothing is read and the result is null.
                if (winJur.Execute(ownerWindow, caption, 0))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(WinJurDataRoot));
                    // Holding left Ctrl, left Shift and W as the dialog returns copies the raw XML
                    // to the clipboard before it is parsed; the result is the same either way.
                    if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) &&
                        System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) &&
                        System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.W))
                    {
                        System.Windows.Forms.Clipboard.SetText(winJur.SelectedXMLData);
                    }

                    StringReader sr = new StringReader(winJur.SelectedXMLData);
                    // XML that does not match WinJurDataRoot throws here, and the catch below
                    // turns the whole import into null.
                    WinJurDataRoot input = (WinJurDataRoot)serializer.Deserialize(sr);
                    sr.Close();

                    retVal = ConvertInput(input);
                }
                else
                {
                    retVal = null;
                }
            }
            catch
            {
                // One failing item, such as an unreadable LogDate, discards the entire batch
                // rather than just that item.
                retVal = null;
            }
            finally
            {
                try
                {
                    // winJur is still null if the constructor threw, for example when WinJur is
                    // not registered; the empty catch absorbs that exception as well as any raised
                    // while releasing the COM object.
                    winJur.Dispose();
                }
                catch
                {
                }
            }

            return retVal;
        }

        private Evidence[] ConvertInput(WinJurDataRoot root)
        {
            // Produces one Evidence per XML item, in the same order.
            var retVal = new Evidence[root.Items.Length];
            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i] = ConvertInput(root.Items[i]);
            }
            return retVal;
        }

        private Evidence ConvertInput(WinJurDataItem winJurDataItem)
        {
            var retVal = new Evidence();

            retVal.CreationTime = DateTime.Now;
            retVal.Creator = Utilities.GetCurrentUserName();
            // LogDate is parsed with the current culture; text it cannot read throws and ends the
            // import with null.
            retVal.Date = DateTime.Parse(winJurDataItem.LogDate);

            // The file is linked only if it exists on this machine at import time; otherwise the
            // evidence has no File. Example: C:\a b.pdf becomes winjur:C%3A%5Ca%20b.pdf, because
            // EscapeDataString escapes the colon, backslash and space.
            if (File.Exists(winJurDataItem.File))
            {
                retVal.File = new EvidenceFile() { DisplayName = Path.GetFileName(winJurDataItem.File), Source = new Uri(Protocol + ":" + Uri.EscapeDataString(winJurDataItem.File)) };
            }

            // A fresh ID is made on each conversion, so importing the same WinJur item twice
            // yields two distinct evidences.
            retVal.ID = Guid.NewGuid();
            retVal.Number = -1; // indicates that this is a winjur evidence and has to be assigned to a number
            retVal.Notes = string.Format("Imported from WinJur\n\nMandant:\t{0}\nProject\t:{1}\nProject-Nr:\t{2}", winJurDataItem.Mandant, winJurDataItem.ProjectName, winJurDataItem.ProjectNumber);
            // The log text is tagged with the calling thread's current culture, not with a
            // language supplied by WinJur.
            retVal.Text = new EvidenceText() { Language = System.Threading.Thread.CurrentThread.CurrentCulture, Text = winJurDataItem.LogText };
            retVal.UseDate = true;
            return retVal;
        }
        
        public override Evidence ImportSingleFile(IntPtr ownerWindow, Document target, string caption)
        {
            WinJurComServer winJur = null;
            Evidence retVal;
            try
            {
                winJur = new WinJurComServer();
                winJur.FileSeparator = ";"; // only neccesary for multiselect
                if (winJur.Execute(ownerWindow, caption, 0))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(WinJurDataRoot));
                    StringReader sr = new StringReader(winJur.SelectedXMLData);
                    WinJurDataRoot input = (WinJurDataRoot)serializer.Deserialize(sr);

                    // Only the first item is used, even if the dialog returned several.
                    if (input.Items.Length > 0)
                    {
                        retVal = ConvertInput(input.Items.FirstOrDefault());
                    }
                    else
                    {
                        retVal = null;
                    }
                }
                else
                {
                    retVal = null;
                }
            }
            catch
            {
                retVal = null;
            }
            finally
            {
                try
                {
                    winJur.Dispose();
                }
                catch
                {
                }
            }
            return retVal;
        }

        public override bool IsAvailable(NetOffice.WordApi.Document document)
        {
            // Only checks whether the ProgID is registered; the document is ignored, so the answer
            // is the same for every document.
            return (Type.GetTypeFromProgID(WinJurComServer.WinJurProgId) != null);
        }

        public override ImageSource Icon
        {
            // A new bitmap is built from the resource on every read.
            get { return Utilities.IconToBitmapSource(Resources.WinJur2013, 256, 256, true); }

        }
        public override string DisplayName
        {
            get { return "WinJur"; }
        }
        public override string Id
        {
            get { return "JalneTro.AddIn.Word.OfferOfEvidence.ExternalInterfaces.WinJur"; }
        }

        public override string GetFilePath(Uri uri, Document document)
        {
            // URIs of other schemes are refused before the URI's LocalPath is returned.
            if (uri.Scheme != Protocol)
                throw new NotSupportedException("incorrect WinJur Uri");
            return uri.LocalPath;
        }

        public override bool IsExclusive
        {
            // False, so GetAvailableFileSources can offer WinJur alongside other sources.
            get { return false; }
        }

        public override string ImportMultipleFilesDisplayName
        {
            get { return "WinJur"; }
        }

        public override string Protocol
        {
            get { return "winjur"; }
        }


        public override bool ImportIntoRepository(Uri file)
        {
            return false;
        }

        public override bool IsAlwaysExternal
        {
            get { return false; }
        }
    }
}
