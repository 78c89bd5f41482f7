/*
 * Registers a type-keyed default style so WPF draws this control from a matching style. The class
 * itself holds no logic or state.
 */
using System.Windows.Controls;
using System.Windows;
using Growing.Authorware.Elements;
using System.Windows.Controls.Primitives;
using Growing.Authorware.Slides;
using Growing.Authorware.Commands;

namespace Growing.Authorware.Controls
{
    public class SizeChrome : Control
    {
        static SizeChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SizeChrome), new FrameworkPropertyMetadata(typeof(SizeChrome)));
        }
    }
}
