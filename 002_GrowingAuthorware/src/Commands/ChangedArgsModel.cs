/*
 * Holds one element's value before and after an edit, plus which kind of edit it was.
 */
using Growing.Authorware.Elements;

namespace Growing.Authorware.Commands
{
    public class ChangedArgsModel
    {
        public Element ChangedElement { get; set; }
        public object OldValue { get; set; }
        public object NewValue { get; set; }
        public E_ChangedType ChangedType { get; set; }
    }
    public enum E_ChangedType
    {
        元素大小,
        元素旋转角度,
        元素位置
    }
}
