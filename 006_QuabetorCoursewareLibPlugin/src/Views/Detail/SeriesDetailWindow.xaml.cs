/*
 * Shows a series' detail view in a window that closes either through its close button or after
 * being dragged by its strip more than 80 pixels downward. The drag handlers share a flag and a
 * starting Y. Mouse-down starts the gesture, and mouse-move slides the content down with the
 * pointer once it passes a 5-pixel dead zone. Mouse-up or leaving the strip ends the gesture with
 * a 200 ms animation, either back to rest or down by the window's height, and the second case then
 * closes the window. Any close resets the shared cancellation token source and reactivates the
 * owner.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using Quabetor.CoursewareLibPlugin.Models;
using Quabetor.CoursewareLibPlugin.ViewModels.Detail;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// SeriesDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SeriesDetailWindow : Window
    {
        public SeriesDetailWindow()
        {
            InitializeComponent();

            FullScreenHelper.RepairWpfWindowFullScreenBehavior(this);

            borderDrag.MouseDown += borderDrag_MouseDown;
            borderDrag.MouseMove += borderDrag_MouseMove;
            borderDrag.MouseUp += borderDrag_MouseUp;
            borderDrag.MouseLeave += borderDrag_MouseLeave;

            this.Closed += ModuleTemplateWindow_Closed;
            btnClose.Click += BtnClose_Click;
        }

        /// <summary>
        /// Set by the id constructor after the parameterless one has wired all handlers.
        /// </summary>
        public string SeriesId { get; set; }
        public SeriesDetailWindow(string id) : this()
        {
            SeriesId = id;
        }

        private void ModuleTemplateWindow_Closed(object sender, System.EventArgs e)
        {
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
        /// isMove guards the move, up and leave handlers, so only a drag that began on the strip is
        /// acted on. startY is the window-relative Y where it began.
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

            // e.g. a 120-pixel drag animates down by the window's height and closes, while a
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
            // Leaving the strip ends the drag like a release, so isMove doesn't stay set when the
            // button is let go elsewhere.
            if (isMove == false) return;
            isMove = false;
            double tempY = e.GetPosition(this).Y - startY;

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
            DoubleAnimation da = new DoubleAnimation(iFromY, iToY, TimeSpan.FromMilliseconds(200));
            if (isClose)
            {
                // Only the closing animation closes the window; the spring-back leaves it open.
                // HoldEnd keeps the final offset after the animation ends.
                da.Completed += da_Completed;
            }
            da.FillBehavior = FillBehavior.HoldEnd;
            borderWindow.RenderTransform = new TranslateTransform();
            borderWindow.RenderTransform.BeginAnimation(TranslateTransform.YProperty, da);
        }
        void da_Completed(object sender, EventArgs e)
        {
            this.Hide();
            this.Close();
        }
    }
}
