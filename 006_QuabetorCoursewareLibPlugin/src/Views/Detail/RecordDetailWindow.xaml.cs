/*
 * Shows a record's detail view in a window that can be closed with its button or by dragging its
 * drag strip downward. Mouse-down on the strip stores the starting Y. Mouse-move slides the
 * content down with the pointer. Mouse-up or leaving the strip then animates the content either
 * back to rest or down by the window's height, and in the second case closes the window. Every
 * close resets the shared cancellation token source and brings the owner back to the front.
 * Share-state changes go to listeners through an event that also flags the window as changed.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.ViewModels;
using Quabetor.CoursewareLibPlugin.ViewModels.Detail;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Brushes = System.Windows.Media.Brushes;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// RecordDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecordDetailWindow : ChangeReportingWindow
    {
        /// <summary>
        /// Identifier of the record shown; the id constructor sets it after the parameterless
        /// constructor has wired every handler.
        /// </summary>
        public string RecordId { get; set; }
        public RecordDetailWindow()
        {
            InitializeComponent();

            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            // All four drag handlers share isMove and startY. MouseLeave is handled like MouseUp,
            // so a drag that leaves the strip still ends and settles.
            borderDrag.MouseDown += borderDrag_MouseDown;
            borderDrag.MouseMove += borderDrag_MouseMove;
            borderDrag.MouseUp += borderDrag_MouseUp;
            borderDrag.MouseLeave += borderDrag_MouseLeave;

            this.Closed += ModuleTemplateWindow_Closed;
            btnClose.Click += BtnClose_Click;
        }

        public RecordDetailWindow(string id) : this()
        {
            RecordId = id;
        }

        private void ModuleTemplateWindow_Closed(object sender, System.EventArgs e)
        {
            // Closed fires however the window was closed, so this reset and the owner activation
            // run for the button and for the drag gesture alike. Owner is null when the window was
            // shown without one.
            ConfigBase.ResetCancellationTokenSource();
            if (this.Owner != null)
            {
                this.Owner.Activate();
            }
        }

        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// isMove is true only between a mouse-down on the strip and the next release or leave.
        /// startY is the window-relative Y at that mouse-down. offsetPixel is a dead zone: moves
        /// smaller than it don't shift the content.
        /// </summary>
        private bool isMove = false;
        private double startY;
        private int offsetPixel = 5;

        private void borderDrag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            startY = e.GetPosition(this).Y;
            isMove = true;
        }
        private void borderDrag_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMove == false) return;
            double tempY = e.GetPosition(this).Y - startY;
            // Only downward moves past the 5-pixel dead zone move the content, and upward moves
            // leave the last transform in place; e.g. a 3-pixel drag does nothing, while a
            // 40-pixel drag shifts the content down 40.
            if (tempY > offsetPixel)
            {
                borderWindow.RenderTransform = new TranslateTransform(0, tempY);
            }
        }

        private void borderDrag_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isMove == false) return;
            isMove = false;
            double tempY = e.GetPosition(this).Y - startY;

            // A release more than 80 pixels below the start animates the content down to the
            // window's height and then closes; e.g. a 120-pixel drag closes the window, while a
            // 60-pixel drag springs back to 0.
            if (tempY > 80)
            {// 关闭
                ScreenTranslate(tempY, this.Height, true);
                return;
            }
            ScreenTranslate(tempY, 0, false);
        }

        private void borderDrag_MouseLeave(object sender, MouseEventArgs e)
        {
            if (isMove == false) return;
            isMove = false;
            double tempY = e.GetPosition(this).Y - startY;

            // Uses the same 80-pixel threshold as a release, so dragging off the strip finishes
            // the gesture instead of leaving isMove set.
            if (tempY > 80)
            {// 关闭
                ScreenTranslate(tempY, this.Height, true);
                return;
            }
            ScreenTranslate(tempY, 0, false);
        }

        /// <summary>
        /// 窗口纵向平移动画
        /// </summary>
        /// <param name="iFromY"></param>
        /// <param name="iToY"></param>
        /// <param name="isClose">是否关闭</param>
        void ScreenTranslate(double iFromY, double iToY, bool isClose)
        {
            // Runs over 200 ms. The completion handler is attached only for the closing case, so a
            // spring-back leaves the window open.
            DoubleAnimation da = new DoubleAnimation(iFromY, iToY, TimeSpan.FromMilliseconds(200));
            if (isClose)
            {
                da.Completed += da_Completed;
            }
            da.FillBehavior = FillBehavior.HoldEnd;
            // A fresh transform replaces the one set while dragging. HoldEnd keeps the content at
            // the end value after the animation finishes.
            borderWindow.RenderTransform = new TranslateTransform();
            borderWindow.RenderTransform.BeginAnimation(TranslateTransform.YProperty, da);
        }
        void da_Completed(object sender, EventArgs e)
        {
            // Hides the window first, then closes it, which raises Closed and its cleanup.
            this.Hide();
            this.Close();
        }

        /// <summary>
        /// 分享状态改变
        /// </summary>
        /// <param name="isShared"></param>
        public delegate void ChangedShareStatusHandler(object sender, bool isShared);
        public event ChangedShareStatusHandler ChangedShareStatus;
        /// <summary>
        /// Raises ChangedShareStatus with the new shared flag and marks the record changed; when
        /// nothing is subscribed, nothing else happens.
        /// </summary>
        public void OnChangedShareStatus(bool isShared)
        {
            // IsChanged is set before listeners run, so any handler already sees the window marked
            // as changed.
            IsChanged = true;
            this.ChangedShareStatus?.Invoke(this, isShared);
        }
    }
}
