/*
 * Shows the follow list in a window that closes through its close button or by dragging its
 * borderDrag strip downward. The int constructor first runs the parameterless one, which builds
 * the XAML and wires every handler. It then passes the filter type to the FollowListViewModel in
 * DataContext and picks the title from application resources. During a drag, borderWindow follows
 * the pointer down. On release or leave, ScreenTranslate either slides the panel off and closes
 * the window or slides it back. On close, ConfigBase.ResetCancellationTokenSource is called before
 * focus returns to the owner.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Quabetor.CoursewareLibPlugin.ViewModels;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;

// 关注列表 窗口

namespace Quabetor.CoursewareLibPlugin.Views
{
    /// <summary>
    /// FollowListWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FollowListWindow : Window
    {
        /// <summary>
        /// Pointer Y, in window coordinates, at the press that began the current drag.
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
        public FollowListWindow()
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
        /// filterType 1 表示自己课程过滤,0 表示推荐老师的课程过滤
        /// </summary>
        /// <param name="type"></param>
        public FollowListWindow(int type) : this()
        {
            // By now the parameterless constructor has run, so DataContext must already be a
            // FollowListViewModel; otherwise the as-cast yields null and the next line throws
            // NullReferenceException.
            var vm = DataContext as FollowListViewModel;
            vm.FilterType = type;

            // 1 表示自己课程过滤,0 表示推荐老师的课程过滤
            if (type == 0)
            {
                // Type 0 takes its title from the RecommandFollow resource and type 1 from
                // MyFollow; any other value keeps the title set in XAML.
                Title = Application.Current.Resources["RecommandFollow"].ToString();
            }
            else if (type == 1)
            {
                Title = Application.Current.Resources["MyFollow"].ToString();
            }
        }
        /// <summary>
        /// Runs on every close, whether it comes from the close button or a finished slide-out
        /// animation.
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
                // Only downward moves beyond offsetPixel shift the panel.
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
                // More than 80 pixels down dismisses the window. A press at Y=40 and release at
                // Y=140 gives 100, so the panel slides from 100 to Height and closes. A release at
                // Y=100 gives 60, so it slides back to 0.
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
            // Leaving the strip ends the drag exactly as a release would.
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

        private void ScreenTranslate(double iFromY, double iToY, bool isClose)
        {
            // The slide takes 200 ms; only a closing slide hooks da_Completed.
            DoubleAnimation ty = new DoubleAnimation(iFromY, iToY, new Duration(TimeSpan.FromMilliseconds(200))/* 持续时间 */);
            if (isClose)
            {
                ty.Completed += da_Completed;
            }

            // HoldEnd leaves the panel at the end offset. The fresh transform starts at iFromY, so
            // the panel continues from its dragged position.
            ty.FillBehavior = FillBehavior.HoldEnd;
            this.borderWindow.RenderTransform = new TranslateTransform();
            this.borderWindow.RenderTransform.BeginAnimation(TranslateTransform.YProperty, ty);
        }

        private void da_Completed(object sender, System.EventArgs e)
        {
            // Close raises Closed, so the token reset and owner activation above follow.
            this.Hide();
            this.Close();
        }
    }
}
