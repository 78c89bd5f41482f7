/*
 * A selectable, groupable element with a type and toggles for its size adorner.
 */
namespace Growing.Authorware.Core
{
    public interface IElement:ISelectable,IGroupable
    {
        ElementTypes ElementType { get; set; }
        void AddSizeAdorner();
        void RemoveSizeAdorner();
    }
}
