/*
 * Shows a series list in a window that closes through its close button or by dragging its
 * borderDrag strip downward. The string constructor runs the parameterless one, then sets
 * FilterType to 1 and stores the studio id. Drag handlers move borderWindow with the pointer. On
 * release or leave, ScreenTranslate either slides the panel away and closes the window or returns
 * it to rest. Closing calls ConfigBase.ResetCancellationTokenSource and then reactivates the
 * owner.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// SeriesListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SeriesListWindow : Window
    {
        /// <summary>
        /// Null unless the studio-id constructor set it or a caller assigns it.
        /// </summary>
        public String StudioId { get; set; } 
        /// <summary>
        /// Stays 0 with the parameterless constructor and becomes 1 with the studio-id constructor.
        /// </summary>
        public Int32 FilterType { get; set; } = 0;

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
        public SeriesListWindow()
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
        /// The parameterless constructor runs first, so the XAML is built and every handler is
        /// wired before these values are set.
        /// </summary>
        public SeriesListWindow(string studioId) : this()
        {
            FilterType = 1;
            StudioId = studioId;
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
                // More than 80 pixels down dismisses the window. A press at Y=10 and release at
                // Y=100 gives 90, so the panel slides to Height and the window closes. A release
                // at Y=60 gives 50, so it slides back to 0.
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
        /// Animates the panel's Y offset for 200 ms; only a closing slide hooks da_Completed.
        /// </summary>
        private void ScreenTranslate(double iFromY, double iToY, bool isClose)
        {
            DoubleAnimation ty = new DoubleAnimation(iFromY, iToY, new Duration(TimeSpan.FromMilliseconds(200))/* 持续时间 */);
            if (isClose)
            {
                ty.Completed += da_Completed;
            }

            // HoldEnd keeps the end offset. The replacement transform is animated from iFromY, so
            // the panel does not jump.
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
