/*
 * Lets the user dismiss the courseware library window by dragging its borderDrag strip downward. A
 * press on the strip records the pointer's Y and starts a drag. While the pointer moves,
 * borderWindow follows it down through a TranslateTransform once the offset passes offsetPixel.
 * Releasing the button or leaving the strip ends the drag and hands the offset to ScreenTranslate,
 * which either slides the panel off the bottom and closes the window or slides it back to rest.
 */
using Growing.AuthorwareCore.Helpers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

// 课件库 窗口

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// CoursewareLibWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CoursewareLibWindow : Window
    {
        /// <summary>
        /// Pointer Y, in window coordinates, at the press that began the current drag.
        /// </summary>
        private double startY;
        /// <summary>
        /// Set from a press on borderDrag until release or leave; the move, up and leave handlers
        /// act only while it is true.
        /// </summary>
        private bool isMove = false;
        /// <summary>
        /// Downward pixels the pointer must travel before the panel starts to follow it.
        /// </summary>
        private int offsetPixel = 5;

        /// <summary>
        /// 构造函数
        /// </summary>
        public CoursewareLibWindow()
        {
            InitializeComponent();
            
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            borderDrag.MouseDown += borderDrag_MouseDown;
            borderDrag.MouseMove += borderDrag_MouseMove;
            borderDrag.MouseUp += borderDrag_MouseUp;
            borderDrag.MouseLeave += borderDrag_MouseLeave;
            Closed += ModuleTemplateWindow_Closed;
        }
        /// <summary>
        /// Gives focus back to the owning window, if there is one, once this one has closed.
        /// </summary>
        private void ModuleTemplateWindow_Closed(object sender, System.EventArgs e)
        {
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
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
                // Only downward moves beyond offsetPixel shift the panel, so upward or tiny moves
                // leave the last transform in place.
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
                // Past 80 pixels the drag counts as a dismissal. Pressing at Y=100 and releasing
                // at Y=190 gives 90, so the panel slides from 90 to the window height and the
                // window closes. Releasing at Y=150 gives 50, so the panel slides back to 0.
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
            // Leaving the strip ends the drag the same way a release does.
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
        /// Animates borderWindow's vertical offset from iFromY to iToY over 200 ms; only a closing
        /// slide hooks da_Completed.
        /// </summary>
        private void ScreenTranslate(double iFromY, double iToY, bool isClose)
        {
            DoubleAnimation ty = new DoubleAnimation(iFromY, iToY, new Duration(TimeSpan.FromMilliseconds(200))/* 持续时间 */);
            if (isClose)
            {
                ty.Completed += da_Completed;
            }

            // HoldEnd keeps the panel at the end value once the animation finishes. The new
            // transform replaces the drag transform, and because the animation starts at iFromY
            // the panel continues from where the drag left it.
            ty.FillBehavior = FillBehavior.HoldEnd;
            this.borderWindow.RenderTransform = new TranslateTransform();
            this.borderWindow.RenderTransform.BeginAnimation(TranslateTransform.YProperty, ty);
        }

        private void da_Completed(object sender, System.EventArgs e)
        {
            // Closing raises Closed, which reactivates the owner.
            this.Hide();
            this.Close();
        }
    }
}
