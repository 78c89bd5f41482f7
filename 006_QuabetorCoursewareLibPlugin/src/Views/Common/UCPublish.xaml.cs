/*
 * A publish panel that reports its outcome through the Closed event instead of returning a value:
 * OK sends true with a publish type and the chosen issue id, and Cancel sends false, 0 and an
 * empty id. The constructor that takes a courseware name also fetches the issue list in the
 * background and fills the combo box on the UI thread. The parameterless constructor leaves the
 * list empty.
 */
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Models;
using Growing.AuthorwareCore.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Quabetor.CoursewareLibPlugin.Views.Common
{
    /// <summary>
    /// UCPublish.xaml 的交互逻辑
    /// </summary>
    public partial class UCPublish : UserControl
    {
        #region << 字段、属性、事件定义区 >>

        public delegate void ClosedHandler(object sender, bool isOk, int publishType, string issueId);//关闭时触发
        /// <summary>
        /// 关闭时触发
        /// </summary>
        public event ClosedHandler Closed;
        /// <summary>
        /// 关闭时触发事件
        /// </summary>
        /// <param name="isOk">true为确定，false为取消</param>
        public void OnClosed(bool isOk, int publishType, string issueId)
        {
            // Nothing happens when no handler is attached.
            if (Closed != null)
            {
                Closed(this, isOk, publishType, issueId);
            }
        }

        #endregion << 字段、属性、事件定义区 >>

        #region 构造函数
        public UCPublish()
        {
            InitializeComponent();
            
            this.btnOK.Click += BtnOK_Click;
            this.btnCancel.Click += BtnCancel_Click;
        }

        public UCPublish(string coursewareName):this()
        {
            this.runCoursewareName.Text = coursewareName;
            TaskFactory task1 = new TaskFactory();
            // The web request runs on a pool thread, so the constructor returns without waiting
            // and the combo box fills later.
            task1.StartNew(LoadIssueList);
        }
        #endregion

        #region 事件定义
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            OnClosed(false,0,string.Empty);
        }
        /// <summary>
        /// 确定按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            string issueId = string.Empty;
            // With no selection, for example when the list never loaded, OK still reports true
            // with an empty issue id.
            if (cBoxIssue.SelectedItem != null)
            {
                DicModel issue = (DicModel)cBoxIssue.SelectedItem;
                issueId = issue.Id;
            }
            // Publish type is 2 when the school option is checked and 0 otherwise.
            OnClosed(true, rbtnSchool.IsChecked.Value ? 2 : 0, issueId);
        }
        #endregion

        #region << 方法定义区 >>
        /// <summary>
        /// 加载问答列表
        /// </summary>
        private void LoadIssueList()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>() {
                {"teacherId",ConfigBase.TeacherId}
            };
            object result = APIHelper.GetWithJWT(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetIssueListForSelect, dic);
            List<DicModel> issueList = null;
            // A null response or a null parse leaves issueList null, and the dispatcher step then
            // leaves the combo box untouched.
            if (result != null)
            {
                issueList = JsonHelper.ToObject<List<DicModel>>(result.ToString());
            }
            // Controls may only be touched on their own thread, so the result is queued to the
            // combo box's dispatcher; setting index 0 preselects the first issue.
            this.cBoxIssue.Dispatcher.BeginInvoke(new Action(() => {
                if (issueList != null)
                {
                    this.cBoxIssue.ItemsSource = issueList;
                    this.cBoxIssue.SelectedIndex = 0;
                }
            }));
        }

        #endregion << 方法定义区 >>
    }
}
