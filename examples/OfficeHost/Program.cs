// Office is the host of the add-ins and can't be had: this example does Office's part and no more. It creates the
// add-in class named by the argument (word, excel, powerpoint, outlook or law) as Office would, hands it the NetOffice
// stand-in's application through OnConnection, asks GetCustomUI (Outlook: for its explorer and its mail window) and
// prints the ribbon's tab ids, calls RibbonLoad and CTPFactoryAvailable (which run the add-in's Initialize), then opens a
// document in the application the add-in holds and prints what the add-in did with it. Under Mono the run stops in
// Initialize, where WPF's Application is made: the example says so and goes on as Office would.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalneTro.AddIn.Excel;
using JalneTro.AddIn.Outlook;
using JalneTro.AddIn.PowerPoint;
using JalneTro.AddIn.Shared;
using JalneTro.AddIn.Word;
using JalneTro.AddIn.Word.OfferOfEvidence;
using NetOffice.OfficeApi;

namespace JalneTro.Examples.OfficeHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var program = args.FirstOrDefault();
            var (addInType, ribbonIds) = program == "word" ? (typeof(JalneTroWordAddIn), "Microsoft.Word.Document")
                : program == "excel" ? (typeof(JalneTroExcelAddIn), "Microsoft.Excel.Workbook")
                : program == "powerpoint" ? (typeof(DrabeVanAddIn), "Microsoft.PowerPoint.Presentation")
                : program == "outlook" ? (typeof(JalneTroOutlookAddIn), "Microsoft.Outlook.Explorer Microsoft.Outlook.Mail.Compose")
                : program == "law" ? (typeof(OfferOfEvidenceAddIn), "Microsoft.Word.Document")
                : (null, null);
            if (addInType == null)
            {
                Console.Error.WriteLine("Usage: JalneTro.Examples.OfficeHost.exe word|excel|powerpoint|outlook|law");
                return 2;
            }

            // Office creates the COM-visible class by its ProgId and connects it to its running application.
            var addIn = (AddInBase)Activator.CreateInstance(addInType);
            Console.WriteLine($"Created {addIn.Name} ({addInType.FullName})");
            object application = program == "word" || program == "law" ? new NetOffice.WordApi.Application()
                : program == "excel" ? (object)new NetOffice.ExcelApi.Application()
                : program == "outlook" ? (object)new NetOffice.OutlookApi.Application() : new NetOffice.PowerPointApi.Application();
            Array custom = new object[] { 1 };
            addIn.OnConnection(application, ext_ConnectMode.ext_cm_Startup, null, ref custom);

            foreach (var ribbonId in ribbonIds.Split(' '))
            {
                var ribbonXml = addIn.GetCustomUI(ribbonId);
                if (ribbonXml == null)
                {
                    Console.WriteLine($"GetCustomUI(\"{ribbonId}\"): no ribbon; the installation lacks the feature (README \"Installed features\")");
                    return 1;
                }

                var customUi = XDocument.Parse(ribbonXml);
                Console.WriteLine($"GetCustomUI(\"{ribbonId}\"): <{customUi.Root.Name.LocalName}> with tabs " +
                    string.Join(", ", customUi.Descendants().Where(e => e.Name.LocalName == "tab").Select(e => (string)e.Attribute("id") ?? (string)e.Attribute("idMso"))));
            }

            addIn.RibbonLoad(new Ribbon());
            Console.WriteLine("RibbonLoad: done");
            try
            {
                addIn.CTPFactoryAvailable(new object());
                Console.WriteLine("CTPFactoryAvailable: Initialize ran");
            }
            catch (Exception e)
            {
                // Mono can't compile Initialize, which makes WPF's Application: the call fails before its first line.
                Console.WriteLine($"CTPFactoryAvailable: the run stops at AddInBase.Initialize ({e.GetType().Name}: {e.Message})");
            }

            Console.WriteLine(program == "outlook" ? "Outlook: no mail is opened here; the add-in wraps explorers and mail windows from OnInitializationComplete on (InitialWrap)"
                : Open(program, addIn));
            return 0;
        }

        /// <summary>
        /// Opens an (empty) file in the application the add-in holds, which raises the open event its view provider
        /// handles, and tells whether one took it.
        /// </summary>
        private static string Open(string program, AddInBase addIn)
        {
            var path = Path.Combine(Path.GetTempPath(), "OfficeHost." + (program == "word" || program == "law" ? "docx" : program == "excel" ? "xlsx" : "pptx"));
            File.WriteAllBytes(path, new byte[0]);
            object viewProvider;
            switch (program)
            {
                case "word":
                    ((JalneTroWordAddIn)addIn).WordApplication.Documents.Open(path);
                    viewProvider = JalneTroWordAddIn.WordViewProvider;
                    break;
                case "law":
                    ((OfferOfEvidenceAddIn)addIn).WordApplication.Documents.Open(path);
                    viewProvider = OfferOfEvidenceAddIn.WordViewProvider;
                    break;
                case "excel":
                    ((JalneTroExcelAddIn)addIn).ExcelApplication.Workbooks.Open(path);
                    viewProvider = JalneTroExcelAddIn.ExcelViewProvider;
                    break;
                default:
                    ((DrabeVanAddIn)addIn).PowerPointApplication.Presentations.Open(path);
                    viewProvider = DrabeVanAddIn.PowerPointViewProvider;
                    break;
            }

            File.Delete(path);
            return $"Opened {path}: " + (viewProvider == null
                ? "no view provider took it (OnInitializationComplete, which creates it, was not reached)"
                : "handled by " + viewProvider.GetType().Name);
        }

        /// <summary>Office's ribbon: the add-in asks it to redraw controls.</summary>
        private class Ribbon : IRibbonUI
        {
            public void Invalidate() => Console.WriteLine("Ribbon: invalidate all");

            public void InvalidateControl(string ControlID) => Console.WriteLine("Ribbon: invalidate " + ControlID);

            public void ActivateTab(string ControlID) => Console.WriteLine("Ribbon: activate " + ControlID);
        }
    }
}
