/*
 * A date-and-time picker panel that reports the chosen moment through the Closed event. On load it
 * proposes the same time tomorrow. The time part comes from a popup that first lists the 24 hours
 * and, after an hour is clicked, lists that hour's minutes in steps of five. Picking a minute
 * writes HH:mm into the time text, and OK or Cancel combine the date picker's day with that text
 * into one DateTime. currentHour and currentMinute hold the last choice, so the lists can mark it
 * as selected when they are rebuilt.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using EJiang.CustomControlLibrary;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quabetor.CoursewareLibPlugin.Views.Detail
{
    /// <summary>
    /// UCArrangeCourseTable.xaml 的交互逻辑
    /// </summary>
    public partial class UCArrangeCourseTable : UserControl
    {
        #region << 字段、属性、事件定义区 >>
  
        public delegate void ClosedHandler(object sender, bool isOk, DateTime selectedDate);//关闭时触发
        /// <summary>
        /// 关闭时触发
        /// </summary>
        public event ClosedHandler Closed;
        /// <summary>
        /// 关闭时触发事件
        /// </summary>
        /// <param name="isOk">true为确定，false为取消</param>
        /// <param name="selectedDate">返回所选日期</param>
        public void OnClosed(bool isOk, DateTime selectedDate)
        {
            if (Closed != null)
            {
                Closed(this, isOk, selectedDate);
            }
        }

        /// <summary>
        /// Stored unpadded, as i.ToString() produces them, so they compare directly with the list
        /// ids; 09:05 is kept as "9" and "5".
        /// </summary>
        private string currentHour = string.Empty;//当前小时
        private string currentMinute = string.Empty;//当前分钟
        #endregion << 字段、属性、事件定义区 >>

        #region 构造函数
        public UCArrangeCourseTable()
        {
            InitializeComponent();
            this.btnOK.Click += BtnOK_Click;
            this.btnCancel.Click += BtnCancel_Click;
            this.Loaded += UCArrangeCourseTable_Loaded;
            popup.Opened += Popup_Opened;
        }
        #endregion

        #region 事件定义
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UCArrangeCourseTable_Loaded(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            dpTime.SelectedDate = now.AddDays(1);
            // Only the date moves to tomorrow and the text keeps the current time, so at 14:37 the
            // proposal is tomorrow at 14:37, even though the minute list has no 37.
            txtTime.Text = now.ToString("HH:mm");
            currentHour = now.Hour.ToString();
            currentMinute = now.Minute.ToString();
        }
        /// <summary>
        /// 打开时间选择弹出层
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Popup_Opened(object sender, EventArgs e)
        {
            // Each opening starts again at the hour list, whatever was shown when the popup last
            // closed.
            lsHours.Visibility = Visibility.Visible;
            lsMinutes.Visibility = Visibility.Collapsed;
            LoadHours();
        }
        /// <summary>
        /// 选择小时或者分钟
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbtnSelect_Click(object sender, RoutedEventArgs e)
        {
            EJiangImageRadioButton rbtn = sender as EJiangImageRadioButton;
            DicModel dic = rbtn.Tag as DicModel;
            if (dic != null)
            {
                // LoadHours sets Tag to 0 and LoadMinutes sets it to 1, which is how the shared
                // click handler tells the two lists apart.
                if (dic.Tag.Equals(0))//选择小时
                {
                    lsHours.Visibility = Visibility.Collapsed;
                    lsMinutes.Visibility = Visibility.Visible;
                    LoadMinutes(dic);
                    // The hour is only remembered here and txtTime changes only when a minute is
                    // chosen, so stopping after picking an hour keeps the old time text.
                    currentHour = dic.Id;
                }
                else if (dic.Tag.Equals(1))//选择分钟
                {
                    txtTime.Text = dic.DisplayName;
                    currentMinute = dic.Id;
                    // The time button is unchecked once both hour and minute are chosen.
                    btnTime.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// 取消按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel still parses and reports the date and time, so the handler must check isOk
            // rather than the date; a cleared date reports day 0001-01-01 instead of throwing.
            DateTime selectedDate = DateTime.Parse(string.Format("{0} {1}", dpTime.SelectedDate.GetValueOrDefault().ToString("yyyy-MM-dd"), txtTime.Text));
            OnClosed(false, selectedDate);
        }
        /// <summary>
        /// 确定按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // The day comes from the date picker formatted as yyyy-MM-dd and the time from
            // txtTime, so tomorrow with "09:15" parses to that day at 09:15:00.
            DateTime selectedDate = DateTime.Parse(string.Format("{0} {1}", dpTime.SelectedDate.Value.ToString("yyyy-MM-dd"), txtTime.Text));
            OnClosed(true, selectedDate);
        }
        /// <summary>
        /// 加载小时
        /// </summary>
        private void LoadHours()
        {
            List<DicModel> result = new List<DicModel>();
            // Hour i gets id "i" and a two-digit display such as "07:00" for 7; only the item
            // equal to currentHour is marked selected.
            for (int i = 0; i < 24; i++)
            {
                DicModel item = new DicModel()
                {
                    Id = i.ToString(),
                    DisplayName = string.Format("{0}:00", i.ToString().PadLeft(2,'0')),
                    Tag = 0,
                    IsSelected = i.ToString() == currentHour
                };
                result.Add(item);
            }
            lsHours.ItemsSource = result;
        }
        /// <summary>
        /// 加载分钟
        /// </summary>
        private void LoadMinutes(DicModel hour)
        {
            List<DicModel> result = new List<DicModel>();
            // Twelve entries from 0 to 55 in steps of 5, labelled with the chosen hour: hour "9"
            // and i = 15 give "09:15". A current minute off the five-minute grid, such as "37",
            // leaves none selected.
            for(int i=0;i<60;i+=5)
            {
                DicModel item = new DicModel()
                {
                    Id = i.ToString(),
                    DisplayName = string.Format("{0}:{1}", hour.Id.PadLeft(2,'0'), i.ToString().PadLeft(2, '0')),
                    Tag = 1,
                    IsSelected = i.ToString() == currentMinute
                };
                result.Add(item);
            }
            lsMinutes.ItemsSource = result;
        }
        #endregion
    }
}
