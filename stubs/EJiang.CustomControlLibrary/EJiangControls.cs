// Stand-in for EJiang.CustomControlLibrary's controls (outside library): thin subclasses of the WPF controls they stand for,
// so the XAML (assembly=EJiang.CustomControlLibrary) and the code that casts to them work; the original's skins are not reproduced.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EJiang.CustomControlLibrary
{
    /// <summary>Text button.</summary>
    public class EJiangButton : Button
    {
    }

    /// <summary>Image button (Click, Content, IsEnabled).</summary>
    public class EJiangImageButton : Button
    {
    }

    /// <summary>Image toggle button.</summary>
    public class EJiangImageCheckButton : ToggleButton
    {
    }

    /// <summary>Image radio button (sender of Checked/Click; Tag read by 006).</summary>
    public class EJiangImageRadioButton : RadioButton
    {
    }

    public class EJiangListBox : ListBox
    {
    }

    public class EJiangTextBox : TextBox
    {
    }

    /// <summary>Popup (PlacementTarget, IsOpen, Opened, child content).</summary>
    public class EJiangPopup : Popup
    {
    }

    /// <summary>Busy indicator of the platform shell: an indeterminate progress bar.</summary>
    public class EJiangProgressBar : ProgressBar
    {
        public EJiangProgressBar()
        {
            IsIndeterminate = true;
        }
    }

    /// <summary>Loading spinner of the plug-in lists: an indeterminate progress bar (code only toggles Visibility and Margin).</summary>
    public class EJiangSprocketProgressBar : ProgressBar
    {
        public EJiangSprocketProgressBar()
        {
            IsIndeterminate = true;
            Width = 120;
            Height = 8;
        }
    }
}
