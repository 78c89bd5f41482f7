/*
 * Shows a personal or studio courseware page, selected by the type passed to the constructor, in a
 * window that closes through a button or a downward drag. The type decides the title, the series
 * caption and which series control goes into bdSeries. The drag handlers share startY and isMove
 * and call ScreenTranslate, which either animates borderWindow back to 0 or slides it off the
 * bottom and closes the window. Closing resets ConfigBase's cancellation source and reactivates
 * the owner. The class derives from Window directly and has no change flag or events.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Quabetor.CoursewareLibPlugin.Views.Common;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// PersonalHomeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PersonalHomeWindow : Window
    {
        #region 构造及析构

        /// <summary>
        /// 个人课件库
        /// </summary>
        public PersonalHomeWindow()
        {
            // This runs before the handler wiring below because it creates borderDrag, btnClose,
            // borderWindow, txtSeries and bdSeries.
            InitializeComponent();

            //修复最大化覆盖任务栏行为
            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            //初始化窗口拖动功能
            borderDrag.MouseDown += new MouseButtonEventHandler(borderDrag_MouseDown);
            borderDrag.MouseMove += new MouseEventHandler(borderDrag_MouseMove);
            borderDrag.MouseUp += new MouseButtonEventHandler(borderDrag_MouseUp);
            borderDrag.MouseLeave += new MouseEventHandler(borderDrag_MouseLeave);

            //添加窗口关闭事件
            this.Closed += ModuleTemplateWindow_Closed;
            btnClose.Click += BtnClose_Click;
        }

        /// <summary>
        /// 个人课件库
        /// </summary>
        /// <param name="id">用户Id</param>
        /// <param name="type">0用户 1工作室</param>
        public PersonalHomeWindow(string id, int type)
            : this()
        {
            // Id is assigned before the branch because the studio branch passes it to
            // UCStudioSeries.
            this.Id = id;
            this.PageType = type;
            // Only 0 selects the personal view; any other value, not just 1, takes the studio
            // branch. Each resource key must exist, since ToString is called on the lookup result.
            if (type == 0)
            {
                this.Title = Application.Current.Resources["PersonalDetail"].ToString();
                this.txtSeries.Text = Application.Current.Resources["HotSeries"].ToString();
                this.bdSeries.Child = new UCHotSeries();
            }
            else
            {
                this.Title = Application.Current.Resources["StudioDetail"].ToString();
                this.txtSeries.Text = Application.Current.Resources["CourseSeries"].ToString();
                this.bdSeries.Child = new UCStudioSeries(Id);
            }
        }

        /// <summary>
        /// 模块窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModuleTemplateWindow_Closed(object sender, EventArgs e)
        {
            // Resets the shared token like the other windows, so the opener's later loads still run.
            ConfigBase.ResetCancellationTokenSource();

            // A window shown without an owner skips the reactivation step.
            if (Owner != null)
            {
                Owner.Activate();
            }
        }
        #endregion

        #region 字段
        /// <summary>
        /// 拖动起始Y
        /// </summary>
        private double startY;

        /// <summary>
        /// 是否正在拖动
        /// </summary>
        private bool isMove = false;

        /// <summary>
        /// 拖动生效的最小偏移
        /// </summary>
        private int offsetPixel = 5;
        #endregion

        #region 属性
        /// <summary>
        /// 用户Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 0用户 1工作室
        /// </summary>
        public int PageType { get; set; }
        #endregion

        #region 事件

        /// <summary>
        /// 窗体关闭按钮
        /// </summary>
        /// <param name="sender">窗口对象</param>
        /// <param name="e">窗口参数</param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region 窗口拖动事件
        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="sender">窗口对象</param>
        /// <param name="e">窗口参数</param>
        void borderDrag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The position is relative to the window, and the move, up and leave handlers measure
            // their offsets from it.
            this.startY = e.GetPosition(this).Y;
            this.isMove = true;
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender">窗口对象</param>
        /// <param name="e">窗口参数</param>
        void borderDrag_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMove)
            {
                Double dbOffset = e.GetPosition(this).Y - this.startY;
                // For example, with startY 200 and the pointer at 204, the offset of 4 leaves the
                // panel still; at 260 it shifts 60 px down. Upward movement never moves it.
                if (dbOffset > this.offsetPixel)
                    this.borderWindow.RenderTransform = new TranslateTransform(0, dbOffset);
            }
        }

        /// <summary>
        /// 鼠标释放事件
        /// </summary>
        /// <param name="sender">窗口对象</param>
        /// <param name="e">窗口参数</param>
        void borderDrag_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isMove)
            {
                isMove = false;
                Double dbOffset = e.GetPosition(this).Y - this.startY;
                // For example, with startY 200 a release at 290 gives 90, which is over 80, so the
                // panel slides off and the window closes; a release at 250 gives 50, so it returns
                // to 0.
                if (dbOffset > 80)
                    this.ScreenTranslate(dbOffset, this.Height, true);
                else
                    this.ScreenTranslate(dbOffset, 0, false);
            }
        }

        /// <summary>
        /// 鼠标离开事件
        /// </summary>
        /// <param name="sender">窗口对象</param>
        /// <param name="e">窗口参数</param>
        void borderDrag_MouseLeave(object sender, MouseEventArgs e)
        {
            // Without mouse capture, leaving the strip while dragging ends the drag under the same
            // rule as a release.
            if (isMove)
            {
                isMove = false;
                Double dbOffset = e.GetPosition(this).Y - this.startY;
                if (dbOffset > 80)
                    this.ScreenTranslate(dbOffset, this.Height, true);
                else
                    this.ScreenTranslate(dbOffset, 0, false);
            }
        }

        /// <summary>
        /// Y方向动画
        /// </summary>
        /// <param name="iFromY">起始Y</param>
        /// <param name="iToY">结束Y</param>
        /// <param name="isClose">窗体关闭</param>
        private void ScreenTranslate(Double iFromY, double iToY, bool isClose)
        {
            // The animation runs for 200 ms from the current drag offset to the target.
            DoubleAnimation da = new DoubleAnimation(iFromY, iToY, TimeSpan.FromMilliseconds(200));
            if (isClose)
            {
                // The close handler is attached only when dismissing, so a snap-back leaves the
                // window open.
                da.Completed += da_Completed;
            }
            da.FillBehavior = FillBehavior.HoldEnd;
            // A new transform replaces the drag transform; because the start value is given
            // explicitly, the panel does not jump.
            this.borderWindow.RenderTransform = new TranslateTransform();
            this.borderWindow.RenderTransform.BeginAnimation(TranslateTransform.YProperty, da);
        }
        #endregion

        /// <summary>
        /// 动画结束事件
        /// </summary>
        /// <param name="sender">动画对象</param>
        /// <param name="e">动画参数</param>
        private void da_Completed(object sender, EventArgs e)
        {
            // Close raises Closed, which runs the token reset and the owner activation.
            this.Hide();
            this.Close();
        }
        #endregion
    }
}
