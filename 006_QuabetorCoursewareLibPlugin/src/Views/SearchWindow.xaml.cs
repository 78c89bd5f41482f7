/*
 * Hosts the search view in a window that closes through its close button or by dragging its
 * borderDrag strip downward. The string constructor runs the parameterless one first, then hands
 * the search text to the SearchViewModel held in DataContext. Drag handlers move borderWindow with
 * the pointer. On release or leave, ScreenTranslate decides by the offset whether to slide the
 * panel away and close the window or slide it back. Closing calls
 * ConfigBase.ResetCancellationTokenSource and then reactivates the owner.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Quabetor.CoursewareLibPlugin.ViewModels;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using EJiang.CustomControlLibrary;

// 搜索窗口

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// SearchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SearchWindow : Window
    {
        /// <summary>
        /// Pointer Y, in window coordinates, at the press that began the drag.
        /// </summary>
        private double startY;
        /// <summary>
        /// True between a press on borderDrag and the following release or leave.
        /// </summary>
        private bool isMove = false;
        /// <summary>
        /// Minimum downward travel in pixels before the panel follows the pointer.
        /// </summary>
        private int offsetPixel = 5;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SearchWindow()
        {
            InitializeComponent();

            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            borderDrag.MouseDown += borderDrag_MouseDown;
            borderDrag.MouseMove += borderDrag_MouseMove;
            borderDrag.MouseUp += borderDrag_MouseUp;
            borderDrag.MouseLeave += borderDrag_MouseLeave;
            Closed += ModuleTemplateWindow_Closed;
            btnClose.Click += BtnClose_Click;
        }

        /// <summary>
        /// Pre-fills the search text. DataContext must be a SearchViewModel once the parameterless
        /// constructor has run; otherwise the as-cast gives null and the assignment throws
        /// NullReferenceException.
        /// </summary>
        public SearchWindow(string key) : this()
        {
             var vm = DataContext as SearchViewModel;
            vm.SearchContent= key;
        }

        /// <summary>
        /// Runs on every close, from the button or from the slide-out animation.
        /// </summary>
        private void ModuleTemplateWindow_Closed(object sender, System.EventArgs e)
        {
            ConfigBase.ResetCancellationTokenSource();
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void borderDrag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.startY = e.GetPosition(this).Y;
            isMove = true;
        }

        private void borderDrag_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMove)
            {
                var offsetY = e.GetPosition(this).Y - this.startY;
                // Upward moves and moves of 5 pixels or less leave the panel where it is.
                if (offsetY > offsetPixel)
                {
                    this.borderWindow.RenderTransform = new TranslateTransform(0, offsetY);
                }
            }
        }

        private void borderDrag_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isMove)
            {
                isMove = false;
                var offsetY = e.GetPosition(this).Y - this.startY;
                // The 80-pixel threshold decides the outcome. A press at Y=20 and release at Y=120
                // gives 100, so the panel slides to Height and the window closes. A release at
                // Y=70 gives 50, so it slides back to 0.
                if (offsetY > 80)
                {
                    ScreenTranslate(offsetY, this.Height, isClose: true);
                }
                else
                {
                    ScreenTranslate(offsetY, 0, isClose: false);
                }
            }
        }

        private void borderDrag_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the strip ends the drag as a release would.
            if (isMove)
            {
                isMove = false;
                var offsetY = e.GetPosition(this).Y - this.startY;
                if (offsetY > 80)
                {
                    ScreenTranslate(offsetY, this.Height, isClose: true);
                }
                else
                {
                    ScreenTranslate(offsetY, 0, isClose: false);
                }
            }
        }

        /// <summary>
        /// Runs a 200 ms animation of the panel's Y offset; da_Completed is attached only when the
        /// slide should close the window.
        /// </summary>
        private void ScreenTranslate(double iFromY, double iToY, bool isClose)
        {
            DoubleAnimation ty = new DoubleAnimation(iFromY, iToY, new Duration(TimeSpan.FromMilliseconds(200))/* 持续时间 */);
            if (isClose)
            {
                ty.Completed += da_Completed;
            }

            // HoldEnd keeps the end offset after the animation; starting from iFromY avoids a jump
            // when the drag transform is replaced.
            ty.FillBehavior = FillBehavior.HoldEnd;
            this.borderWindow.RenderTransform = new TranslateTransform();
            this.borderWindow.RenderTransform.BeginAnimation(TranslateTransform.YProperty, ty);
        }

        private void da_Completed(object sender, System.EventArgs e)
        {
            // Close raises Closed, which runs the handler above.
            this.Hide();
            this.Close();
        }
    }
}
