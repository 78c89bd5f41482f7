/*
 * Groups other items on a Canvas of its own, exposed through the Content dependency property.
 * Every instance is typed as Group and starts with a zero-degree rotation.
 */
namespace Growing.Authorware.Elements
{
    using Growing.Authorware.Core;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class GroupElement : Element
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(Canvas), typeof(GroupElement));

        /// <summary>
        /// Forwards a fresh GUID string as the id.
        /// </summary>
        public GroupElement() : this(Guid.NewGuid().ToString())
        {
        }

        public GroupElement(string id)
        {
            this.ID = id;
            this.ElementType = ElementTypes.Group;
            // Each group gets its own new Canvas; the property has no default value.
            this.Content = new Canvas();
            this.RenderTransform = new RotateTransform(0.0);
        }

        public Canvas Content
        {
            get
            {
                return (Canvas) base.GetValue(ContentProperty);
            }
            set
            {
                base.SetValue(ContentProperty, value);
            }
        }
    }
}
