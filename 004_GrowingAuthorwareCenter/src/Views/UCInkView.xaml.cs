/*
 * Turns the ink toolbar's controls into calls on the shared Presentation, which is taken from the
 * DataContext once the control has loaded. The three pen buttons switch to ink mode with a style
 * and the current size. The three eraser buttons switch to eraser mode with a fixed size. The size
 * list, the opacity slider and the color picker update the stroke as they change. Their handlers
 * are attached only after the document exists, so the selection set during construction never
 * reaches a null document.
 */
using Growing.Authorware;
using Growing.Authorware.Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// UCInkView.xaml 的交互逻辑
    /// </summary>
    public partial class UCInkView : UserControl
    {
        /// <summary>
        /// Stays null until the Loaded handler runs outside the designer; every click handler
        /// dereferences it.
        /// </summary>
        Presentation document = null;
        public UCInkView()
        {
            InitializeComponent();

            LoadInkSize();
            // The document is read on Loaded rather than in the constructor because the
            // DataContext is usually inherited only once the control is in the tree.
            this.Loaded += UCInkView_Loaded;
            btnSelect.Click += btnSelect_Click;
            btnPencil.Click += btnPencil_Click;
            btnBrush.Click += btnBrush_Click;
            btnOils.Click += btnOils_Click;
            btnSmallEraser.Click += btnSmallEraser_Click;
            btnMiddleEraser.Click += btnMiddleEraser_Click;
            btnLargeEraser.Click += btnLargeEraser_Click;
        }

        void UCInkView_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                document = this.DataContext as Presentation;
                // Setting IsChecked from code does not raise Click, so the pencil's ink style is
                // not sent from here; only the stroke size and color below are.
                btnPencil.IsChecked = true;
                // The list holds boxed ints, so the item goes through ToString and back through
                // double.Parse: the default item 8 becomes "8" and then 8.0.
                document.SetStrokeSize(double.Parse(lboxSize.SelectedItem.ToString()));
                SetStrokeColor();
                // Subscribed only now, because LoadInkSize already changed the selection in the
                // constructor, while document was still null.
                lboxSize.SelectionChanged += lboxSize_SelectionChanged;
                sliderOpacity.ValueChanged += sliderOpacity_ValueChanged;
                colorPicker.SelectedColorChanged += colorPicker_SelectedColorChanged;
            }
        }
        #region RadioButton组件
        void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.View;
        }
        void btnPencil_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Ink;
            // Each pen style reuses the size currently chosen in the list, so switching styles
            // keeps the width.
            document.SetInkStyle(InkStyles.Pen, double.Parse(lboxSize.SelectedItem.ToString()));
        }
        void btnBrush_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Ink;
            document.SetInkStyle(InkStyles.Brush, double.Parse(lboxSize.SelectedItem.ToString()));
        }
        void btnOils_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Ink;
            document.SetInkStyle(InkStyles.Oils, double.Parse(lboxSize.SelectedItem.ToString()));
        }
        void btnLargeEraser_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Eraser;
            // The three eraser buttons differ only in the fixed size they pass: 50, 30 or 10.
            document.SetEraserSize(50);
        }
        void btnMiddleEraser_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Eraser;
            document.SetEraserSize(30);
        }
        void btnSmallEraser_Click(object sender, RoutedEventArgs e)
        {
            document.Mode = PresentationMode.Eraser;
            document.SetEraserSize(10);
        }
        #endregion

        void lboxSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing or replacing the list's items can leave SelectedItem null, and this check
            // keeps double.Parse from being called on it.
            if (lboxSize.SelectedItem != null)
            {
                document.SetStrokeSize(double.Parse(lboxSize.SelectedItem.ToString()));
            }
        }

        void sliderOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetStrokeColor();
        }
        void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            SetStrokeColor();
        }
        private void LoadInkSize()
        {
            //加载墨迹大小列表
            lboxSize.Items.Add(2);
            lboxSize.Items.Add(4);
            lboxSize.Items.Add(6);
            lboxSize.Items.Add(8);
            lboxSize.Items.Add(10);
            lboxSize.Items.Add(12);
            lboxSize.Items.Add(14);
            lboxSize.Items.Add(16);
            lboxSize.Items.Add(18);
            lboxSize.Items.Add(20);
            // Picks 8 by value; the boxed int matches the boxed 8 added above.
            lboxSize.SelectedItem = 8;
        }
        private void SetStrokeColor()
        {
            // The slider's value is cast to byte and becomes the alpha channel, so 128 gives
            // roughly half-transparent ink; a fractional value such as 127.6 is truncated to 127.
            Color color = Color.FromArgb((byte)sliderOpacity.Value, colorPicker.SelectedColor.R, colorPicker.SelectedColor.G, colorPicker.SelectedColor.B);
            document.SetStrokeColor(color);

        }
    }
}
