// Stand-in for GongSolutions.Wpf.DragDrop (old 0.1 API): the drop handler interface that 002 Presentation and 007 UCPlanListViewModel implement.
namespace GongSolutions.Wpf.DragDrop
{
    public interface IDropTarget
    {
        /// <summary>Called while data is dragged over the target; set Effects (and DropTargetAdorner) to accept it.</summary>
        void DragOver(DropInfo dropInfo);

        /// <summary>Called when data is dropped on the target.</summary>
        void Drop(DropInfo dropInfo);
    }
}
