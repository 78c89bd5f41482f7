using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Growing.AuthorwareCore;
using Growing.AuthorwareCore.Helpers;
using Growing.AuthorwareCore.Models;

namespace ClassPlat.Views
{
    /// <summary>
    /// 教态空间：当前班级的学生。加载时读取一次，切换班级或学期后由主窗口调用 ReLoadStudentInfo。
    /// </summary>
    public partial class UCStudentInfoShow : UserControl
    {
        public UCStudentInfoShow()
        {
            InitializeComponent();
            this.Loaded += UCStudentInfoShow_Loaded;
        }

        private void UCStudentInfoShow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= UCStudentInfoShow_Loaded;
            ReLoadStudentInfo();
        }

        /// <summary>
        /// 重新加载当前班级的学生（先读缓存，再读线上）
        /// </summary>
        public void ReLoadStudentInfo()
        {
            TeacherClassModel currentClass = ConfigBase.CurrentClass;
            if (currentClass == null || string.IsNullOrEmpty(currentClass.ClassId) || ConfigBase.SoftConfigInfo == null)
            {
                return;
            }
            txtClassName.Text = currentClass.ClassName;
            var d = new Dictionary<string, string> { { "classId", currentClass.ClassId } };
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string json = APIHelper.GetCache(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, d);
                    if (!string.IsNullOrEmpty(json))
                    {
                        ShowStudents(json);
                    }
                    object result = APIHelper.Get(ConfigBase.SoftConfigInfo.ApiUrl, APIMethod.GetStudentListByClass, d);
                    if (result != null && result.ToString() != json)
                    {
                        ShowStudents(result.ToString());
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                }
            });
        }

        private void ShowStudents(string json)
        {
            List<StudentListModel> list = JsonHelper.ToObject<List<StudentListModel>>(json);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                icStudentList.ItemsSource = list;
            }));
        }
    }
}
