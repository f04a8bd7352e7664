using GongSolutions.Wpf.DragDrop;
using JalneTro.DocumentEngine.Pipeline.Infrastructure.MimeType;
using JalneTro.Shared.Helper;
using JalneTro.UI.Components.Shared.MessageBox;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JalneTro.AddIn.Shared.Snippets.ViewModel
{
    /// <summary>
    /// Drop target and drag source for the snippet tree. It handles moves within the tree and drops
    /// of text, RTF, bitmaps or a single image file from other programs.
    /// </summary>
    public class SnippetDragAndDropSupport : IDropTarget, IDragSource
    {
        /// <summary>
        /// A drop from outside is only allowed when the data offers at least one of these formats.
        /// "System.Drawing.Bitmap" is the format name an image is offered under.
        /// </summary>
        private static readonly ISet<string> s_supportedDragAndDropFromats = new HashSet<string>
        {
            DataFormats.UnicodeText,
            DataFormats.FileDrop,
            "System.Drawing.Bitmap",
            DataFormats.Rtf
        };

        private readonly MainSnippetViewModel _mainViewModel;
        /// <summary>
        /// Remembers which group the pointer entered and when, so a group expands only after a
        /// steady hover. It is cleared whenever the pointer is over something that is not a group.
        /// </summary>
        private (Guid groupId, DateTime firstFocusTime)? _lastHoveredGroup;
        /// <summary>
        /// Set in Dropped when the drag came from this tree. DragDropOperationFinished reads it so
        /// that a Move landing inside our own tree is not post-processed as if it had left the app.
        /// </summary>
        private bool _droppedOnOurTarget;

        public SnippetDragAndDropSupport(MainSnippetViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }

        public void DragOver(IDropInfo dropInfo)
        {
            // Rejects the drop while loading or searching, when an item is dropped onto itself, or
            // when the dragged item may not be moved.
            if (_mainViewModel.IsLoadingOrSearching || (dropInfo.TargetItem != null && dropInfo.TargetItem == dropInfo.DragInfo?.SourceItem) ||
                (dropInfo.DragInfo?.SourceItem is BaseSnippetViewModel baseViewModel && !baseViewModel.CanMove()))
            {
                dropInfo.Effects = DragDropEffects.None;
            }
            else
            {
                // "over" means the drop goes into the target item, not before or after it. Only
                // real tree items count as targets.
                var over = RelativeInsertPosition.TargetItemCenter == (RelativeInsertPosition.TargetItemCenter & dropInfo.InsertPosition) &&
                    dropInfo.VisualTargetItem is TreeViewItem;
                bool fromOtherApp = !(dropInfo.DragInfo?.SourceItem is BaseSnippetViewModel);

                // A snippet cannot contain other tree items, so dropping an internal item onto a
                // snippet is refused.
                if (over && !fromOtherApp && dropInfo.TargetItem is SnippetViewModel)
                {
                    dropInfo.Effects = DragDropEffects.None;
                    return;
                }

                /* ACHTUNG: Only copy/move supported if there is something to copy */
                var copyDrag = dropInfo.TargetItem switch
                {
                    /*
                        Acting rules:
                        - can move/copy snippet into group => copy
                        - can move/copy snippet before/after group => move, because the snippet stays in the current group
                        - can not move/copy snippet into group, but before/after group => not permitted
                        - can move/copy snippet before/after group => can reorder snippets before/after group
                     */
                    SnippetGroupViewModel targetGroup when over =>
                                                        /* ACHTUNG: As long as we cannot copy snippets to favorite group, blend group out as drop target */
                                                        (!targetGroup.IsFavoriteGroup && _mainViewModel.SnippetsContainer.CanWriteSnippetGroup(targetGroup.Id)) &
                                                        SetDefaultIsExpanded(targetGroup),
                    SnippetGroupViewModel targetGroup => (targetGroup.ParentId.HasValue ? targetGroup.ParentId.Value :
                                                         (GetRelevantFlag(dropInfo.InsertPosition) == RelativeInsertPosition.BeforeTargetItem ||
                                                          GetRelevantFlag(dropInfo.InsertPosition) == RelativeInsertPosition.AfterTargetItem ?
                                                              dropInfo.TargetCollection.Cast<BaseSnippetViewModel>().ElementAtOrDefault(dropInfo.InsertIndex - 1)?.Id ?? Guid.Empty :
                                                              throw new InvalidOperationException($"Unexpected InsertPosition: {dropInfo.InsertPosition}"))) is Guid parentId &&
                                                         parentId != Guid.Empty && _mainViewModel.SnippetsContainer.CanWriteSnippetGroup(parentId),
                    SnippetViewModel targetSnippet =>
                                                     /*
                                                      * ACHTUNG: Allow "copy" from other program only if there's something to copy to.
                                                      *          Otherwise group for favorites could not receive files and so on from other programs.
                                                      */
                                                     (over ? _mainViewModel.SnippetsContainer.CanWriteSnippet(targetSnippet.Id) :
                                                         (targetSnippet.ParentId.HasValue && !targetSnippet.Parent.IsFavoriteGroup && _mainViewModel.SnippetsContainer.CanWriteSnippetGroup(targetSnippet.ParentId.Value))),
                    _ => true
                };

                // Leaving the groups resets the hover timer, so coming back to a group starts a
                // fresh 0.9 s wait.
                if (!(dropInfo.TargetItem is SnippetGroupViewModel))
                {
                    _lastHoveredGroup = null;
                }

                // External data is only accepted if its formats pass CanDrop. Holding Shift turns
                // the copy into a move.
                if (copyDrag && fromOtherApp)
                {
                    /*
                     * ACHTUNG: Getting something to copy from external source is tricky.
                     *          There are special data objects with generic contents,
                     *          e.g. System.Drawing.Bitmap, System.String, Rtf, UnicodeText, FileDrop etc.
                     */
                    dropInfo.Effects = CanDrop(dropInfo.Data) ? dropInfo.KeyStates == DragDropKeyStates.ShiftKey ? DragDropEffects.Move : DragDropEffects.Copy :
                        DragDropEffects.None;
                }
                else
                {
                    // An internal item is always moved, never copied.
                    dropInfo.Effects = copyDrag ? DragDropEffects.Move : DragDropEffects.None;
                }

                dropInfo.DropTargetAdorner = over ? DropTargetAdorners.Highlight : DropTargetAdorners.Insert;
            }
        }

        /// <summary>
        /// Side effect of DragOver: it starts or checks the hover timer. It always returns true, so
        /// it never vetoes the drop.
        /// </summary>
        private bool SetDefaultIsExpanded(SnippetGroupViewModel targetGroup)
        {
            if (_lastHoveredGroup.HasValue && _lastHoveredGroup.Value.groupId == targetGroup.Id)
            {
                /* ACHTUNG: Expand group if we are hovering above it for 0.9 seconds */
                if (!targetGroup.IsExpanded && (DateTime.Now - _lastHoveredGroup.Value.firstFocusTime).TotalSeconds > 0.9)
                {
                    targetGroup.IsExpanded = true;
                }
            }
            else
            {
                _lastHoveredGroup = (targetGroup.Id, DateTime.Now);
            }

            return true;
        }

        private bool CanDrop(object data)
        {
            if (data is IDataObject dataObject)
            {
                HashSet<string> formats = dataObject.GetFormats(true).ToHashSet();

                /*
                 * ACHTUNG: File is listed secondly as DataFormats.Bitmap already includes an image,
                 *          but if at least one file format is not supported, nothing is allowed.
                 */
                formats.IntersectWith(s_supportedDragAndDropFromats);

                // If FileDrop is the only supported format, the file itself must be an image. If
                // other formats are present as well, any one of them is enough.
                return formats.Count == 1 && formats.Single() == DataFormats.FileDrop ?
                    IsSupportedFileExtension((string[])dataObject.GetData(DataFormats.FileDrop)) : formats.Any();
            }

            return false;
        }

        private bool IsSupportedFileExtension(string[] fileNames)
        {
            // Exactly one file is accepted. Two or more files, or none, give SingleOrDefault null
            // and so false. An extension with no known MIME type passes, because All on an empty
            // set is true.
            return fileNames.SingleOrDefault() is string fileName && KnownMimeTypes.FromExtension(Path.GetExtension(fileName)).All(f => f.MimeType.ToLower().StartsWith("image"));
        }

        public void Drop(IDropInfo dropInfo)
        {
            if (dropInfo.Effects != DragDropEffects.None)
            {
                BaseSnippetViewModel targetItem;
                RelativeInsertPosition actualRelativeInsertPosition;

                if (dropInfo.TargetItem == null)
                {
                    // A drop on empty space in the root list goes into the last visible root
                    // group. Last throws if no root item is visible.
                    if (ReferenceEquals(dropInfo.TargetCollection, _mainViewModel.Snippets))
                    {
                        targetItem = _mainViewModel.Snippets.Where(x => x.IsVisible).Last();
                        actualRelativeInsertPosition = RelativeInsertPosition.TargetItemCenter;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    if (!(dropInfo.VisualTargetItem is TreeViewItem))
                    {
                        /* ACHTUNG: Ignore drag&drop if no item (only a container is dragged over) is dragged over */
                        return;
                    }

                    /* ACHTUNG: Ignore drag&drop if dropping into null items, because adding a group/snippet crashes then due to ambiguous path */
                    if (!(dropInfo.TargetItem is BaseSnippetViewModel targetBaseItem))
                    {
                        return;
                    }

                    actualRelativeInsertPosition = GetRelevantFlag(dropInfo.InsertPosition);
                    if (actualRelativeInsertPosition == RelativeInsertPosition.TargetItemCenter)
                    {
                        targetItem = targetBaseItem;
                    }
                    else
                    {
                        // A drop before or after an item goes into that item's parent. For root
                        // groups, which have no parent, the item at InsertIndex-1 is used and the
                        // drop goes into its center.
                        targetItem = targetBaseItem.Parent;
                        if (targetItem == null)
                        {
                            var insertIndex = dropInfo.InsertIndex;
                            if (actualRelativeInsertPosition == RelativeInsertPosition.BeforeTargetItem ||
                                actualRelativeInsertPosition == RelativeInsertPosition.AfterTargetItem)
                            {
                                insertIndex--;
                            }

                            targetItem = dropInfo.TargetCollection.Cast<BaseSnippetViewModel>().ElementAt(insertIndex);
                            actualRelativeInsertPosition = RelativeInsertPosition.TargetItemCenter;
                        }
                    }
                }

                if (targetItem is SnippetGroupViewModel targetGroup)
                {
                    /*
                     * ACHTUNG: If the item is dragged from our own app, move it into the destination group.
                     * Otherwise, create a new item in the target group.
                     */
                    object data;
                    if ((dropInfo?.DragInfo?.SourceItem is BaseSnippetViewModel itemToMove))
                    {
                        // Moving between groups of different usage asks for confirmation first.
                        // The prompt is modal, and Cancel is the default button.
                        if (targetGroup.Usage != itemToMove.Parent.Usage)
                        {
                            GenericMessageBox.ShowDialog<bool>(_mainViewModel.AppConnector.GetActiveOfficeWindow(),
                                                               Resource.SnippetMoveBetweenUsageGroupsCaption,
                                                               string.Format(Resource.SnippetMoveBetweenUsageGroupsPrompt,
                                                                             GetUsageString(itemToMove.Parent.Usage), GetUsageString(targetGroup.Usage)))
                                .WithButton(Resource.ButtonOK, resultObject: true)
                                .WithButton(Resource.ButtonCancel, resultObject: false, isDefault: true, isCancel: true)
                                .Show(b =>
                                {
                                    if (b)
                                    {
                                        // The move is dispatched to the UI thread because the
                                        // dialog callback may run elsewhere.
                                        _mainViewModel.UiDispatcher.Invoke(MoveSnippets);
                                    }
                                });

                            void MoveSnippets()
                            {
                                targetGroup.IsExpanded = true;
                                _mainViewModel.MoveIntoGroup(itemToMove, targetGroup, dropInfo.TargetItem as BaseSnippetViewModel, actualRelativeInsertPosition);
                            }
                        }
                        else
                        {
                            targetGroup.IsExpanded = true;
                            _mainViewModel.MoveIntoGroup(itemToMove, targetGroup, dropInfo.TargetItem as BaseSnippetViewModel, actualRelativeInsertPosition);
                        }
                    }
                    else if (CanDrop(data = dropInfo.Data))
                    {
                        _mainViewModel.CreateNewSnippet(data as IDataObject, targetGroup, dropInfo.TargetItem as BaseSnippetViewModel, actualRelativeInsertPosition);
                    }
                }
                else if (targetItem is SnippetViewModel targetSnippet && CanDrop(dropInfo.Data))
                {
                    // External data dropped onto a snippet is merged into that snippet.
                    _mainViewModel.IntegrateIntoSnippet(dropInfo.Data as IDataObject, targetSnippet);
                }
            }
        }

        /// <summary>
        /// Only the three editable usages are mapped. Any other value, including "Favorite",
        /// throws.
        /// </summary>
        private string GetUsageString(string usage)
        {
            switch (usage)
            {
                case "Public":
                    return Resource.SnippetUsagePublic;
                case "Private":
                    return Resource.SnippetUsagePrivate;
                case "Designer":
                    return Resource.SnippetUsageDesigner;
                default:
                    throw new NotSupportedException();
            }
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            // Used only in the error trace, so a failure still names the dragged snippet ids.
            var selectedSnippets = string.Empty;

            try
            {
                if (_mainViewModel.SelectedSnippets.Any())
                {
                    dragInfo.Data = _mainViewModel.SelectedSnippets;

                    /* ACHTUNG: Text is essential in order to copy something outside the app. That's why it's called OleData and not ApplicationData or whatever. */
                    dragInfo.DataObject = new System.Windows.DataObject(DataFormats.Text, _mainViewModel.AppConnector.SnippetMarker());

                    selectedSnippets = string.Join(", ", _mainViewModel.SelectedSnippets.Select(s => s.Id));
                }

                // With no selection the drag is started with no allowed effect.
                dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Resource.SnippetUnexpectedError, ex.Message), Resource.SnippetPasteError, MessageBoxButton.OK, MessageBoxImage.Error);
                Trace.TraceError($"Failed to start drag&drop for snippet {selectedSnippets}. Reason: {ex.ToMessageStack()}");
            }
        }

        public bool CanStartDrag(IDragInfo dragInfo)
        {
            if (_mainViewModel.IsLoading)
            {
                return false;
            }

            if (dragInfo.SourceItem is BaseSnippetViewModel baseViewModel)
            {
                var isSnippet = baseViewModel.IsSnippet;
                var canMove = baseViewModel.CanMove();

                // Snippets can always be dragged, because dragging them out to copy is allowed.
                // Groups can only be dragged when they are movable.
                return isSnippet || canMove;
            }

            return false;
        }

        public void Dropped(IDropInfo dropInfo)
        {
            _droppedOnOurTarget = dropInfo?.DragInfo?.SourceItem is BaseSnippetViewModel;
        }

        public void DragCancelled()
        {
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            /* Indicates if to swallow and not log an exception that is thrown in IDropSource.GiveFeedback,
               DragStart, IdragSource.CanStartDrag or IDragSource.StartDrag.
               Returning true means the exception will not be logged. Important: No further dragDrop support methods
               like DragCancelled will be called till the next drag operation starts.
               Returning false means that the exception will be logged. */
            return false;
        }

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
            /* ACHTUNG: operationResult == DragDropEffects.None is no guarantee for a completely aborted drag&drop, because it could be called
                        if something has been moved inside the collection, and therefore has been removed from collection by drag itself. */
            if (operationResult == DragDropEffects.Move && !_droppedOnOurTarget && dragInfo.Data is IEnumerable<BaseSnippetViewModel> snippets)
            {
                _mainViewModel.PostProcessDragAndDrop(snippets, dragInfo);
            }

            // Reset for the next drag, because Dropped is not called when the drop lands outside
            // the tree.
            _droppedOnOurTarget = false;
        }

        /// <summary>
        /// The insert position can combine several flags. Center wins over Before, and Before wins
        /// over After.
        /// </summary>
        private RelativeInsertPosition GetRelevantFlag(RelativeInsertPosition relativeInsertPosition)
        {
            if (relativeInsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter))
            {
                return RelativeInsertPosition.TargetItemCenter;
            }

            if (relativeInsertPosition.HasFlag(RelativeInsertPosition.BeforeTargetItem))
            {
                return RelativeInsertPosition.BeforeTargetItem;
            }

            if (relativeInsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem))
            {
                return RelativeInsertPosition.AfterTargetItem;
            }

            return RelativeInsertPosition.None;
        }
    }
}
