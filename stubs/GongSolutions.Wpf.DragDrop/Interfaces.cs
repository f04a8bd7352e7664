// Stand-in for GongSolutions.Wpf.DragDrop 2.x, which no registry serves: the handler interfaces and what a drag and a drop carry.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    [Flags]
    public enum RelativeInsertPosition
    {
        None = 0,
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4
    }

    public interface IDragInfo
    {
        object SourceItem { get; }
        IEnumerable SourceItems { get; }
        IEnumerable SourceCollection { get; }
        object Data { get; set; }
        IDataObject DataObject { get; set; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        object TargetItem { get; }
        IEnumerable TargetCollection { get; }
        int InsertIndex { get; }
        RelativeInsertPosition InsertPosition { get; }
        UIElement VisualTarget { get; }
        UIElement VisualTargetItem { get; }
        DragDropKeyStates KeyStates { get; }
        DragDropEffects Effects { get; set; }
        Type DropTargetAdorner { get; set; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);
        bool CanStartDrag(IDragInfo dragInfo);
        void Dropped(IDropInfo dropInfo);
        void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo);
        void DragCancelled();
        bool TryCatchOccurredException(Exception exception);
    }
}
