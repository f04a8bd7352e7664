/*
 * Brings the Word document's evidence bookmarks, cross-references and tables into line with the
 * controller's data, following the dependencies between them. Each public Synchronize method runs
 * between PrepareSynchronization and FinishSynchronization, which nest through a shared level
 * counter. Only the outermost call opens a custom undo record, stops screen updating and saves the
 * selection and bookmark view settings, and only its matching finish restores them and logs
 * timing. A SynchronizationContext passed down the calls records which objects are done, so an
 * evidence that leads to its tables, which lead back to their evidence, is processed once, and it
 * limits how deep such dependency chains can go.
 */
namespace JalneTro.AddIn.Word.OfferOfEvidence.Business
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using JalneTro.AddIn.Shared.OfferOfEvidence.Localization;
    using JalneTro.AddIn.Word.OfferOfEvidence.Data;
    using JalneTro.Core.WaitDialog;

    public class Synchronizer
    {
        private DocumentController documentController;
        private Controller controller;

        /// <summary>
        /// This document view state is captured by the outermost PrepareSynchronization and
        /// restored by the outermost FinishSynchronization.
        /// </summary>
        private bool showHiddenBookmarks;
        /// <summary>
        /// This counts nested Prepare and Finish pairs; 0 means no synchronization is running on
        /// this instance.
        /// </summary>
        private int inSynchLevel;
        private int bookmarkSorting;
        private int oldSelectionStart, oldSelectionEnd;

        /// <summary>
        /// This static stack holds start times pushed and popped in pairs by the timing helpers and
        /// is shared by all instances, so every push must be matched by a pop.
        /// </summary>
        private static Stack<DateTime> timing = new Stack<DateTime>();

        public Synchronizer(Controller parentController, DocumentController documentController)
        {
            this.documentController = documentController;
            this.controller = parentController;
        }

        /// <summary>
        /// Synchronizes every evidence, accompanied with every table.
        /// </summary>
        public void CompleteSynchronize()
        {
            // With a depth limit of 0, IncreaseDependencyDepth always refuses, so no evidence
            // pulls in its tables or the reverse; every object is reached instead by the two
            // explicit loops below.
            SynchronizationContext context = new SynchronizationContext(0);
            controller.StartWaitDialog(Resources.SyncingPleaseWait, true);
            try
            {
                // Preparing here raises the level to 1, so the item calls inside nest at level 2
                // and do not each restore the document state.
                PrepareSynchronization(context);


                int count = 1;
                int max = controller.Data.AllEvidence.Count;
                var start = DateTime.Now;
                foreach (var e in controller.Data.AllEvidence)
                {
                    SynchronizeEvidence(e, context, false);
                    // The clock restarts once the first item is done, and the estimate is elapsed
                    // / count * remaining: after 4 of 20 items with 8 s elapsed, 8 / 4 * 16 gives
                    // 32 sec.
                    if (count == 1)
                        start = DateTime.Now;

                    var dif = DateTime.Now - start;

                    var seconds = (int)Math.Ceiling(dif.TotalSeconds / count * (max - count));

    
                    WaitDialogController.SetMessage(Resources.SyncingPleaseWait +
                        string.Format("\n{0}/{1} - {2} sec", count, max, seconds));
                    count++;
                }

                count = 1;
                max = controller.Data.Tables.Count;
                WaitDialogController.SetMessage(Resources.SyncingPleaseWait + string.Format("\n{0}/{1}", count, max));
                // Tables are processed last to first; start keeps its value from the evidence
                // phase, so the estimate also counts time spent on evidence.
                for (int i = controller.Data.Tables.Count - 1; i > -1; i--)
                {
                    SynchronizeTable(controller.Data.Tables[i], context, false);

                    var dif = DateTime.Now - start;
                    var seconds = (int)Math.Ceiling(dif.TotalSeconds / count * (max - count));

                    WaitDialogController.SetMessage(Resources.SyncingPleaseWait + string.Format("\n{0}/{1} - {2}" + Resources.SynchronizerSec, count, max, seconds));
                    count++;
                }

            }
            finally
            {
                // The finally block ensures that the undo record, screen updating and selection
                // are restored even when an item throws.
                FinishSynchronization(context);
                controller.StopWaitDialog(false);
            }
        }

        private void FinishSynchronization(SynchronizationContext context)
        {
            inSynchLevel--;
            // Only the call that brings the level back to 0 restores the view and logs the
            // summary; inner calls just decrement.
            if (inSynchLevel == 0)
            {
                documentController.ShowHiddenBookmarks = this.showHiddenBookmarks;
                documentController.BookmarksDefaultSorting = this.bookmarkSorting;
                documentController.RestartScreenUpdating(false);
                documentController.EndCustomUndoRecord(false);
                documentController.SetSelection(oldSelectionStart, oldSelectionEnd);

                GC.Collect();

                SingletonProvider.Logger.Info("-----Synchronization has finished-----");
                SingletonProvider.Logger.Info("Time used: {0} ms (={1} s)",
                    (int)(DateTime.Now - context.StartTime).TotalMilliseconds,
                    Math.Round((DateTime.Now - context.StartTime).TotalSeconds, 2, MidpointRounding.AwayFromZero));
                // TypeCount counts every ObjectSynchronized call for each type, which gives the
                // per-type totals logged here.
                foreach (var s in context.TypeCount)
                {
                    SingletonProvider.Logger.Info("Synched {0} instances of {1}", s.Value, s.Key);
                }
                SingletonProvider.Logger.Info("--------------------------------------");
            }
        }

        private void PrepareSynchronization(SynchronizationContext context)
        {
            // A negative level means Finish ran more often than Prepare, so further use is
            // refused.
            if (inSynchLevel < 0)
                throw new NotSupportedException();
            inSynchLevel++;
            if (inSynchLevel == 1)
            {
                context.StartTime = DateTime.Now;
                SingletonProvider.Logger.Info("-----Synchronization has started-----");
                // The undo record is opened before any edit so that the whole synchronization can
                // be undone as one step.
                documentController.StartCustomUndoRecord();
                documentController.StopScreenUpdating();
                documentController.GetSelection(out oldSelectionStart, out oldSelectionEnd);
                documentController.PrepareAllStyles();

                showHiddenBookmarks = documentController.ShowHiddenBookmarks;
                bookmarkSorting = documentController.BookmarksDefaultSorting;
                // Hidden bookmarks are made visible for the whole run, and the saved setting is
                // put back by FinishSynchronization.
                documentController.ShowHiddenBookmarks = true;
                bookmarkSorting = documentController.WdBookmarkSortBy_wdSortByLocation;

                // Ranges of deleted revisions are collected into the context; its
                // IsWithinDeletedRange is later handed to BookmarkExists when evidence occurrences
                // are checked.
                documentController.GenerateDeletedRevisionList(context.AddDeletedRange);
            }
        }

        #region SyncingTables

        /// <summary>
        /// Each table is processed at most once per context; its ID is marked before its
        /// dependencies run, so a chain that leads back to this table stops instead of recursing.
        /// </summary>
        public void SynchronizeTable(Table table, SynchronizationContext context, bool synchNearbyElements)
        {
            try
            {
                PrepareSynchronization(context);
                if (!context.IsSynchronized(table.ID))
                {
                    PrinStartTimingInfo(context, "Table Synchronization");
                    context.ObjectSynchronized(table.ID, typeof(Table));
                    // Dependent evidence is synchronized before UpdateTable so that the table
                    // reflects current evidence data.
                    SynchDependencies(table, context, synchNearbyElements);
                    if (documentController.BookmarkExists(table.BookmarkID))
                    {
                        if (synchNearbyElements)
                            SynchronizeElements(documentController.GetNearbyBookmarks(table.BookmarkID), context, table.BookmarkID);

                        documentController.UpdateTable(table);
                    }
                    else
                    {
                        // When the bookmark is gone, only the lookup entry is dropped; the table
                        // itself stays in Data.Tables.
                        controller.BookmarkToTableLookup.Remove(table.BookmarkID);
                    }
                    PrinStopTimingInfo(context, "Table Synchronization");
                }
            }
            finally
            {
                FinishSynchronization(context);
            }
        }

        private static void PrinStartTimingInfo(SynchronizationContext context, string text)
        {
            timing.Push(DateTime.Now);
        }

        private static void PrinStopTimingInfo(SynchronizationContext context, string text)
        {
            var span = DateTime.Now - timing.Pop();
        }

        /// <summary>
        /// This is guarded by the context's depth limit: with limit 1 a table refreshes its
        /// evidence, but that evidence does not go on to other tables; with a negative limit,
        /// IsSynchronized alone stops cycles.
        /// </summary>
        private void SynchDependencies(Table table, SynchronizationContext context, bool synchNearbyElements)
        {
            if (context.IncreaseDependencyDepth())
            {
                PrinStartTimingInfo(context, "Synchronizing dependencies");
                foreach (var e in controller.GetTableElements(table))
                {
                    SynchronizeEvidence(e, context, synchNearbyElements);
                }
                PrinStopTimingInfo(context, "Synchronizing dependencies");
                context.DecreaseDependencyDepth();
            }
        }

        #endregion SyncingTables

        #region SyncingEvidence

        public void SynchronizeEvidence(Evidence evidence, SynchronizationContext context, bool synchNearbyElements)
        {
            try
            {
                PrepareSynchronization(context);
                if (!context.IsSynchronized(evidence.ID))
                {
                    PrinStartTimingInfo(context, "Synchronizing evidence");
                    context.ObjectSynchronized(evidence.ID, typeof(Evidence));
                    int start;
                    int end;
                    // Iterating backwards lets RemoveAt drop entries without shifting those not
                    // yet visited.
                    for (int i = evidence.Occurrences.Count - 1; i > -1; i--)
                    {
                        //evidence uses the data saved in controller so remove bookmarks that dont exist anymore
                        BookmarkIdentifier index = evidence.Occurrences[i];
                        // Stored positions are refreshed from the document; occurrences that
                        // BookmarkExists reports as absent, given the deleted-range test, are
                        // removed from the evidence and from the lookup.
                        if (documentController.BookmarkExists(index.BookmarkID, out start, out end, context.IsWithinDeletedRange))
                        {
                            index.StartIndex = start;
                            index.EndIndex = end;
                        }
                        else
                        {
                            evidence.Occurrences.RemoveAt(i);
                            controller.BookmarkToEvidenceLookup.Remove(index.BookmarkID);
                        }
                    }
                    evidence.Occurrences = new System.Collections.ObjectModel.ObservableCollection<BookmarkIdentifier>(evidence.Occurrences.OrderBy(b => b.StartIndex));// re-sort the bookmarks in the evidence view

                    BookmarkIdentifier bookmark;
                    // Going from the last occurrence to the first means that text changed by
                    // UpdateEvidence only moves positions after those still to be processed.
                    for (int i = evidence.Occurrences.Count - 1; i > -1; i--)
                    {
                        bookmark = evidence.Occurrences[i];
                        documentController.UpdateEvidence(evidence, bookmark);
                        if (synchNearbyElements)
                            SynchronizeElements(documentController.GetNearbyBookmarks(bookmark.BookmarkID), context, bookmark.BookmarkID);
                    }

                    for (int i = evidence.CrossReferences.Count - 1; i > -1; i--)
                    {
                        BookmarkIdentifier crossref = evidence.CrossReferences[i];
                        if (documentController.BookmarkExists(crossref.BookmarkID))
                        {
                            string first, second, third, pattern;
                            // The cross-reference text comes from the pattern that
                            // GetCorrectPattern selects, rendered with the controller's data.
                            controller.GetCorrectPattern(evidence, true, out first, out second, out third, out pattern);

                            documentController.UpdateBookmarkText(evidence, crossref, Utilities.GetString(evidence, pattern, controller.Data));
                            if (synchNearbyElements)
                                SynchronizeElements(documentController.GetNearbyBookmarks(crossref.BookmarkID), context, crossref.BookmarkID);
                        }
                        else
                        {
                            evidence.CrossReferences.RemoveAt(i);
                            controller.BookmarkToEvidenceLookup.Remove(crossref.BookmarkID);
                        }
                    }
                    // Tables listing this evidence are refreshed afterwards so that they see the
                    // updated occurrences.
                    SynchDependencies(evidence, context, synchNearbyElements);
                    PrinStopTimingInfo(context, "Synchronizing evidence");
                }
            }
            finally
            {
                FinishSynchronization(context);
            }
        }

        private void SynchDependencies(Evidence evidence, SynchronizationContext context, bool synchNearbyElements)
        {
            if (context.IncreaseDependencyDepth())
            {
                PrinStartTimingInfo(context, "Synchronizing dependencies");
                // A table depends on the evidence when any of its list criteria matches the
                // evidence type or includes its category.
                foreach (var t in controller.Data.Tables.Where(t => t.ListCriterias.Any(tpc => tpc.Type == evidence.Type || tpc.Categories.Contains(evidence.Category))))
                {
                    SynchronizeTable(t, context, synchNearbyElements);
                }
                PrinStopTimingInfo(context, "Synchronizing dependencies");
                context.DecreaseDependencyDepth();
            }
        }

        #endregion SyncingEvidence

        public void SynchronizeElements(IEnumerable<string> bookmarks, SynchronizationContext context, String excludeBookmark = "")
        {
            try
            {
                PrepareSynchronization(context);
                PrinStartTimingInfo(context, "Nearby elements");
                // Duplicates are removed, the bookmark whose neighbours were requested is skipped,
                // and bookmarks found in neither lookup are ignored; the evidence lookup wins if
                // both contain a name.
                foreach (var bookmark in bookmarks.Distinct())
                {
                    if (bookmark != excludeBookmark)
                    {
                        if (controller.BookmarkToEvidenceLookup.ContainsKey(bookmark))
                        {
                            // Neighbours are synchronized with synchNearbyElements false, so their
                            // own neighbours are not pulled in as well.
                            SynchronizeEvidence(controller.BookmarkToEvidenceLookup[bookmark], context, false);
                        }
                        else if (controller.BookmarkToTableLookup.ContainsKey(bookmark))
                        {
                            SynchronizeTable(controller.BookmarkToTableLookup[bookmark], context, false);
                        }
                    }
                }
                PrinStopTimingInfo(context, "Nearby elements");
            }
            finally
            {
                FinishSynchronization(context);
            }
        }

        /// <summary>
        /// Contains information about the current syncronization process
        /// </summary>
        public class SynchronizationContext
        {
            #region Fields

            /// <summary>
            /// This depth is raised and lowered in pairs around dependency synchronization and is
            /// checked against maxDependencyDepth.
            /// </summary>
            private int currentDependencyDepth;

            /// <summary>
            /// These hold the IDs already synchronized in this run and the number of
            /// ObjectSynchronized calls for each type.
            /// </summary>
            private HashSet<Guid> guids = new HashSet<Guid>();
            private Dictionary<Type, int> typeCount = new Dictionary<Type, int>();

            private List<Tuple<Delegate, Object[]>> methodsToInvoke = new List<Tuple<Delegate, Object[]>>();

            /// <summary>
            /// This store holds values keyed by name that StoreData and GetData share within one
            /// context.
            /// </summary>
            private Dictionary<String, Object> dataStore = new Dictionary<string, object>();

            private HashSet<int> deletedRanges = new HashSet<int>();

            /// <summary>
            /// A negative value means unlimited dependency depth.
            /// </summary>
            private int maxDependencyDepth = -1;

            #endregion Fields

            public SynchronizationContext(int maxDependencyDepth)
            {
                this.maxDependencyDepth = maxDependencyDepth;
            }

            public void StoreData<T>(String key, T data)
            {
                // Dictionary.Add throws on a duplicate key, so each key can be stored only once
                // per context.
                dataStore.Add(key, data);
            }

            public T GetData<T>(String key)
            {
                // A missing key throws KeyNotFoundException and a wrong T throws
                // InvalidCastException.
                return (T)dataStore[key];
            }

            /// <summary>
            /// The type count rises on each call even when the ID was already present, while the ID
            /// set keeps only one copy.
            /// </summary>
            public void ObjectSynchronized(Guid objectID, Type type)
            {
                guids.Add(objectID);
                if (typeCount.ContainsKey(type))
                    typeCount[type]++;
                else
                    typeCount.Add(type, 1);
            }

            public bool IsSynchronized(Guid guid)
            {
                return guids.Contains(guid);
            }

            public bool IncreaseDependencyDepth()
            {
                // With limit 2, two nested increases succeed and a third returns false without
                // changing the depth; callers decrease only after a successful increase.
                bool increased = maxDependencyDepth < 0 || currentDependencyDepth < maxDependencyDepth;
                if (increased)
                {
                    currentDependencyDepth++;
                }
                return increased;
            }

            public bool DecreaseDependencyDepth()
            {
                // The depth never drops below zero; an unmatched decrease simply returns false.
                bool decreased = currentDependencyDepth > 0;
                if (decreased)
                {
                    currentDependencyDepth--;
                }
                return decreased;
            }

            public int CurrentDependencyDepth
            {
                get { return currentDependencyDepth; }
            }

            /// <summary>
            /// How many elements were already synchronized
            /// </summary>
            public int ElementCount
            {
                // This counts distinct IDs, so an ID marked twice counts once.
                get { return guids.Count; }
            }

            public void SchedulePostSynchronizationAction(Delegate method, params Object[] paramaters)
            {
                methodsToInvoke.Add(new Tuple<Delegate, object[]>(method, paramaters));
            }

            public void ExecutePostSynchronizationActions()
            {
                // Actions run in the order they were scheduled; the list is never cleared, so a
                // second call runs them all again.
                foreach (var t in methodsToInvoke)
                {
                    t.Item1.DynamicInvoke(t.Item2);
                }
            }

            internal DateTime StartTime { get; set; }

            public Dictionary<Type, int> TypeCount
            {
                get { return typeCount; }
            }

            public bool IsWithinDeletedRange(int position)
            {
                return deletedRanges.Contains(position);
            }

            public void AddDeletedRange(int start, int end)
            {

                // Every position from start to end inclusive is stored separately, so the range
                // 10..14 adds five entries and an inverted range adds none.
                for (int i = start; i <= end; i++)
                {
                    deletedRanges.Add(i);
                }
            }
        }
    }
}
