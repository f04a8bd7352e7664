/*
 * Keeps one workbook wrapper per open Excel workbook while the Excel add-in state is enabled, and
 * none while it is disabled. New-workbook, workbook-activate and wrapper-closed events, plus
 * add-in state changes delivered on the UI dispatcher, all lead to ObserveWorkbooks, which
 * reconciles the open workbooks against the registered wrappers. Wrappers and their recorded
 * window pointers share one key, the COM pointer of the workbook's underlying object, so both
 * dictionaries are added to and removed from together. Before-save events are passed on to the
 * matching wrappers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using NetOffice.ExcelApi;
using JalneTro.AddIn.Shared;
using JalneTro.Core.Helper;
using JalneTro.Core.Settings;
using JalneTro.Core.Settings.AddInStates;
using Application = NetOffice.ExcelApi.Application;
using Window = NetOffice.ExcelApi.Window;

namespace JalneTro.AddIn.Excel
{
    public class ExcelViewProvider
    {
        /// <summary>
        /// Maps a workbook pointer to the COM pointers of the windows recorded for it, with each
        /// window stored at most once per workbook.
        /// </summary>
        readonly Dictionary<IntPtr, List<IntPtr>> documents;
        readonly Dictionary<IntPtr, WorkbookWrapper> workbookWrappers;
        Application excelApplication;

        public ExcelViewProvider(Application excelApplication, Dispatcher uiDispatcher)
        {
            workbookWrappers = new Dictionary<IntPtr, WorkbookWrapper>();
            documents = new Dictionary<IntPtr, List<IntPtr>>();
            this.excelApplication = excelApplication;
            excelApplication.NewWorkbookEvent += ExcelApplication_NewWorkbookEvent;
            excelApplication.WorkbookActivateEvent += ExcelApplicationOnWorkbookActivateEvent;
            excelApplication.WorkbookBeforeSaveEvent += ExcelApplicationOnWorkbookBeforeSaveEvent;

            AddInHelper.ListenForAddInStateChanged(ObserveWorkbooks, uiDispatcher);
        }

        private void ExcelApplicationOnWorkbookBeforeSaveEvent(Workbook workbook, bool saveAsUI, ref bool cancel)
        {
            var wrappers = FindWrappers(workbook);

            foreach (var wrapper in wrappers)
            {
                wrapper.WorkbookBeforeSave(saveAsUI, ref cancel);
            }
        }

        IEnumerable<WorkbookWrapper> FindWrappers(Workbook doc)
        {
            foreach (var item in workbookWrappers)
            {
                if (item.Key == ComObjectHelper.GetComObjectPointer(doc))
                {
                    yield return item.Value;
                }
            }
        }

        public void ObserveWorkbooks()
        {
            // Starts from every registered key and strikes out each workbook that is still open,
            // then unregisters whatever remains. With wrappers for A and B and open workbooks A
            // and C, C is registered and B is unregistered. When the state is disabled, every key
            // stays in the list, so all wrappers are removed.
            var toUnregister = new List<IntPtr>(workbookWrappers.Keys);

            JalneTroSettingsProvider<ExcelAddInState>.Refresh();

            var enabled = JalneTroSettingsProvider<ExcelAddInState>.Settings.Enabled;

            if (enabled)
            {
                foreach (Workbook item in excelApplication.Workbooks)
                {
                    if (FindWrapper(item) == null)
                    {
                        // Windows is a one-based COM collection, so this passes the workbook's
                        // first window.
                        RegisterWrapper(item, item.Windows[1]);
                    }

                    toUnregister.Remove(ComObjectHelper.GetComObjectPointer(item));
                }
            }

            foreach (var wrapper in toUnregister)
            {
                UnregisterWrapper(wrapper);
            }

            using (new ForceEnUsCulture(true))
            {
                // screen flicker hack
                if (excelApplication.ScreenUpdating)
                {
                    // The toggle runs only when updating is already on, so it never turns updating
                    // on for a caller that switched it off.
                    excelApplication.ScreenUpdating = false;
                    excelApplication.ScreenUpdating = true;
                }
            }
        }

        void UnregisterWrapper(IntPtr wrapper)
        {
            workbookWrappers.Remove(wrapper);
            // The lookup throws if the key is absent; RegisterWrapper adds both dictionaries under
            // the same key, so they stay in step.
            var featureNames = documents[wrapper];

            documents.Remove(wrapper);
        }

        void RegisterWrapper(Workbook workbook, Window window)
        {
            WorkbookWrapper wrapper = FindWrapper(workbook);
            IntPtr workbookPointer = ComObjectHelper.GetComObjectPointer(workbook.UnderlyingObject);

            if (wrapper == null)
            {
                documents.Add(workbookPointer, new List<IntPtr>());
                wrapper = new WorkbookAction(workbook, window);
                // Closing reruns ObserveWorkbooks so the wrapper set matches the workbooks Excel
                // still lists.
                wrapper.Closed += WorkbookClosed;
                workbookWrappers.Add(workbookPointer, wrapper);
            }

            if (documents.ContainsKey(workbookPointer))
            {
                IntPtr windowPointer = ComObjectHelper.GetComObjectPointer(window);
                if (!documents[workbookPointer].Contains(windowPointer))
                {
                    documents[workbookPointer].Add(windowPointer);
                }
            }
        }

        void ExcelApplication_NewWorkbookEvent(Workbook wb)
        {
            ObserveWorkbooks();
        }

        void ExcelApplicationOnWorkbookActivateEvent(Workbook wb)
        {
            ObserveWorkbooks();
            var customRibbonSync = JalneTroExcelAddIn.Singleton;
            // The whole ribbon is invalidated so that its callbacks are queried again for the
            // newly active workbook.
            customRibbonSync.Ribbon.Invalidate();
        }

        void WorkbookClosed(object sender, WorkbookClosedEventArgs e)
        {
            ObserveWorkbooks();
        }

        WorkbookWrapper FindWrapper(Workbook workbook)
        {
            IntPtr key = ComObjectHelper.GetComObjectPointer(workbook.UnderlyingObject);
            return workbookWrappers.ContainsKey(key) ? workbookWrappers[key] : null;
        }

        public void Initialize()
        {
        }

        public void Dispose()
        {
            excelApplication = null;
        }
    }
}
