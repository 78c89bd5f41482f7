using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Growing.Authorware.Core;
using Growing.Authorware.Elements;

namespace Growing.Authorware.Slides
{
    /// <summary>
    /// Keeps the selected elements of one SlidePart and their IsSelected flags in step. Grouped
    /// elements live inside their GroupElement, so selecting a member selects the group on the
    /// part that holds it.
    /// </summary>
    internal class SelectionService
    {
        private readonly SlidePart part;
        private readonly List<ISelectable> currentSelection = new List<ISelectable>();

        public SelectionService(SlidePart part)
        {
            this.part = part;
        }

        internal List<ISelectable> CurrentSelection
        {
            get { return currentSelection; }
        }

        /// <summary>
        /// Makes the item (with its group) the only selection.
        /// </summary>
        internal void SelectItem(ISelectable item)
        {
            ClearSelection();
            AddToSelection(item);
        }

        internal void AddToSelection(ISelectable item)
        {
            foreach (ISelectable member in MembersOf(item))
            {
                member.IsSelected = true;
                if (!currentSelection.Contains(member))
                {
                    currentSelection.Add(member);
                }
            }
        }

        internal void RemoveFromSelection(ISelectable item)
        {
            foreach (ISelectable member in MembersOf(item))
            {
                member.IsSelected = false;
                currentSelection.Remove(member);
            }
        }

        internal void ClearSelection()
        {
            foreach (ISelectable item in currentSelection)
            {
                item.IsSelected = false;
            }
            currentSelection.Clear();
        }

        /// <summary>
        /// Selects every element on the part that a click could select (not read-only, not
        /// masked).
        /// </summary>
        internal void SelectAll()
        {
            ClearSelection();
            foreach (Element el in part.Children.OfType<Element>().Where(item => !item.IsReadOnly && !item.ShowMaskLayer))
            {
                AddToSelection(el);
            }
        }

        /// <summary>
        /// The elements on the part that belong to the same root group as the item. An element
        /// that is in no group is its own only member.
        /// </summary>
        internal List<IGroupable> GetGroupMembers(IGroupable item)
        {
            IGroupable root = GetGroupRoot(item);
            List<IGroupable> members = part.Children.OfType<Element>().Where(el => GetGroupRoot(el).ID == root.ID).Cast<IGroupable>().ToList();
            if (members.Count == 0)
            {
                members.Add(root);
            }
            return members;
        }

        /// <summary>
        /// Follows ParentID upward to the outermost group. An element whose parent is not found on
        /// the part is its own root.
        /// </summary>
        internal IGroupable GetGroupRoot(IGroupable item)
        {
            IGroupable current = item;
            while (!string.IsNullOrEmpty(current.ParentID))
            {
                IGroupable parent = FindById(part.Children, current.ParentID);
                if (parent == null || parent == current)
                {
                    break;
                }
                current = parent;
            }
            return current;
        }

        private IEnumerable<ISelectable> MembersOf(ISelectable item)
        {
            IGroupable groupable = item as IGroupable;
            if (groupable == null)
            {
                return new[] { item };
            }
            return GetGroupMembers(groupable).OfType<ISelectable>();
        }

        private static Element FindById(UIElementCollection children, string id)
        {
            foreach (Element el in children.OfType<Element>())
            {
                if (el.ID == id)
                {
                    return el;
                }
                GroupElement group = el as GroupElement;
                if (group != null && group.Content != null)
                {
                    Element found = FindById(group.Content.Children, id);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
