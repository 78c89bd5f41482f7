/*
 * Gives this control a default style keyed by its own type, and nothing more.
 */
using System.Windows;
using System.Windows.Controls;

namespace Growing.Authorware.Controls
{
    public class MenuChrome: Control
    {
        static MenuChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuChrome), new FrameworkPropertyMetadata(typeof(MenuChrome)));
        }
    }
}
