/*
 * Shows a courseware preview panel that the user can close with a button or by dragging its top
 * strip (borderDrag) downward. The mouse handlers share startY and isMove. A downward drag shifts
 * borderWindow. On release or leave, ScreenTranslate either slides the panel off the bottom and
 * then closes the window, or slides it back to 0. Every close path ends in
 * ModuleTemplateWindow_Closed, which resets ConfigBase's cancellation source and reactivates the
 * owner. Three public events let the opener react to table, share and publish changes, and each
 * one sets IsChanged before it is raised.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.Authorware;
using Quabetor.CoursewareLibPlugin.ViewModels;
using Quabetor.CoursewareLibPlugin.Views.Common;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System;
using Newtonsoft.Json;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// CourseDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CourseDetailWindow : ChangeReportingWindow
    {
        #region 构造及析构

        /// <summary>
        /// 课件预览窗口
        /// </summary>
        public CourseDetailWindow()
        {
            // This must run before the wiring below, because borderDrag, btnClose and borderWindow
            // are the XAML elements it creates.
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
            // Both the close button and the drag-to-dismiss path end in Close, so the Closed
            // handler above runs for either one.
            btnClose.Click += BtnClose_Click;
        }

        /// <summary>
        /// 课件预览窗口
        /// </summary>
        /// <param name="id">课件Id</param>
        public CourseDetailWindow(string id)
            : this()
        {
            // The parameterless constructor has already run through this(), so the controls and
            // handlers exist; the id is only stored here.
            this.CoursewareId = id;
        }

        /// <summary>
        /// 模块窗口关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModuleTemplateWindow_Closed(object sender, EventArgs e)
        {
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
        /// 课件Id
        /// </summary>
        public string CoursewareId { get; set; }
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
            // The Y value is taken relative to the window, and every later offset is measured from
            // it.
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
                // Only a downward offset larger than offsetPixel moves the panel. For example, if
                // startY is 100 and the pointer is at 103, the offset is 3 and nothing moves; at
                // 130 the panel shifts 30 px down. An upward offset is negative, so the last
                // transform stays in place.
                Double dbOffset = e.GetPosition(this).Y - this.startY;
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
                // The 80 px threshold decides the outcome. For example, with startY 100 a release
                // at 190 gives 90, so the panel slides from 90 to Height and the window closes; a
                // release at 150 gives 50, so it slides from 50 back to 0 and stays open.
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
            // No mouse capture is taken here, so a pointer that leaves the strip mid-drag ends the
            // drag with the same 80 px rule as a release.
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
            DoubleAnimation da = new DoubleAnimation(iFromY, iToY, TimeSpan.FromMilliseconds(200));
            if (isClose)
            {
                // Completed is attached only for the dismiss case, so a snap-back animation never
                // closes the window.
                da.Completed += da_Completed;
            }
            // HoldEnd keeps the final Y after the 200 ms run instead of reverting to the
            // transform's base value of 0.
            da.FillBehavior = FillBehavior.HoldEnd;
            // A fresh transform replaces the one set during MouseMove, and the animation starts
            // from iFromY, so the panel continues from where the drag left it.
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
            // Close raises Closed, which triggers the token reset and the owner activation.
            this.Hide();
            this.Close();
        }

        /// <summary>
        /// 安排课程表委托
        /// </summary>
        public delegate void ArrangeCourseTableHandler(object sender);

        /// <summary>
        /// 改变发布状态委托
        /// </summary>
        public delegate void ChangedPublishStatusHandler(object sender, bool isPublish, int publishType);

        /// <summary>
        /// 改变分享状态委托
        /// </summary>
        public delegate void ChangedShareStatusHandler(object sender, bool isShared);

        /// <summary>
        /// 安排课程表事件申明
        /// </summary>
        public event ArrangeCourseTableHandler ArrangeCourseTable;

        /// <summary>
        /// 安排课程表触发事件
        /// </summary>
        public void OnArrangeCourseTable()
        {
            // The flag is set even when no handler is attached, so handlers that run afterwards
            // already see IsChanged as true.
            IsChanged = true;
            if (ArrangeCourseTable != null)
            {
                ArrangeCourseTable(this);
            }
        }

        /// <summary>
        /// 改变分享状态事件申明
        /// </summary>
        public event ChangedShareStatusHandler ChangedShareStatus;

        /// <summary>
        /// 改变分享状态触发事件
        /// </summary>
        public void OnChangedShareStatus(bool isShared)
        {
            IsChanged = true;
            if (ChangedShareStatus != null)
            {
                ChangedShareStatus(this, isShared);
            }
        }

        /// <summary>
        /// 改变发布状态事件申明
        /// </summary>
        public event ChangedPublishStatusHandler ChangedPublishStatus;

        /// <summary>
        /// 改变发布状态触发事件
        /// </summary>
        public void OnChangedPublishStatus(bool isPublish, int publishType)
        {
            // publishType is passed through to the handlers unchanged, with no range check here.
            IsChanged = true;
            if (ChangedPublishStatus != null)
            {
                ChangedPublishStatus(this, isPublish, publishType);
            }
        }
        #endregion
    }
}
