// Stand-in for GongSolutions.Wpf.DragDrop 2.x, which no registry serves: the default drag handler (drags the selected items)
// and drop handler (moves, or with Ctrl copies, the dragged items into the target collection at the insert index).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GongSolutions.Wpf.DragDrop
{
    public class DefaultDragHandler : IDragSource
    {
        public virtual void StartDrag(IDragInfo dragInfo)
        {
            var items = dragInfo.SourceItems.Cast<object>().ToList();
            dragInfo.Data = items.Count > 1 ? items : items.FirstOrDefault();
            dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
        }

        public virtual bool CanStartDrag(IDragInfo dragInfo) => true;

        public virtual void Dropped(IDropInfo dropInfo)
        {
        }

        public virtual void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        public virtual void DragCancelled()
        {
        }

        public virtual bool TryCatchOccurredException(Exception exception) => false;
    }

    public class DefaultDropHandler : IDropTarget
    {
        public virtual void DragOver(IDropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = ShouldCopyData(dropInfo) ? DragDropEffects.Copy : DragDropEffects.Move;
                var isTreeViewItem = dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.TargetItemCenter) && dropInfo.VisualTargetItem is TreeViewItem;
                dropInfo.DropTargetAdorner = isTreeViewItem ? DropTargetAdorners.Highlight : DropTargetAdorners.Insert;
            }
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
            if (dropInfo?.DragInfo == null)
            {
                return;
            }

            var insertIndex = dropInfo.InsertIndex;
            var destinationList = dropInfo.TargetCollection as IList;
            var data = ExtractData(dropInfo.Data).Cast<object>().ToList();
            var copyData = ShouldCopyData(dropInfo);

            if (!copyData && dropInfo.DragInfo.SourceCollection is IList sourceList)
            {
                foreach (var o in data)
                {
                    var index = sourceList.IndexOf(o);
                    if (index != -1)
                    {
                        sourceList.RemoveAt(index);
                        if (Equals(sourceList, destinationList) && index < insertIndex)
                        {
                            --insertIndex;
                        }
                    }
                }
            }

            if (destinationList != null)
            {
                foreach (var o in data)
                {
                    destinationList.Insert(insertIndex++, copyData && o is ICloneable cloneable ? cloneable.Clone() : o);
                }
            }
        }

        private static IEnumerable ExtractData(object data) => data is IEnumerable enumerable && !(data is string) ? enumerable : Enumerable.Repeat(data, 1);

        private static bool CanAcceptData(IDropInfo dropInfo)
        {
            if (dropInfo?.DragInfo == null || !(dropInfo.TargetCollection is IList))
            {
                return false;
            }

            if (ReferenceEquals(dropInfo.DragInfo.SourceCollection, dropInfo.TargetCollection))
            {
                return true;
            }

            // The target takes only items of its element type.
            var itemType = dropInfo.TargetCollection.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0] ?? typeof(object);
            return ExtractData(dropInfo.Data).Cast<object>().All(itemType.IsInstanceOfType);
        }

        private static bool ShouldCopyData(IDropInfo dropInfo) => dropInfo.KeyStates.HasFlag(DragDropKeyStates.ControlKey);
    }
}
