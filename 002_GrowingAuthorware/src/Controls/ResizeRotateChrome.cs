/*
 * Points WPF's default style lookup at this type so a matching style supplies its visuals. The
 * class adds no behavior of its own.
 */
using System.Windows.Controls;
using System.Windows;
using Growing.Authorware.Elements;
using Growing.Authorware.Slides;

namespace Growing.Authorware.Controls
{
    public class ResizeRotateChrome:Control
    {
        static ResizeRotateChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ResizeRotateChrome), new FrameworkPropertyMetadata(typeof(ResizeRotateChrome)));
        }
    }
}
