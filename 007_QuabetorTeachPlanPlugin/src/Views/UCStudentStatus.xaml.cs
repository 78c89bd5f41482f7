/*
 * Shows an activity goal in txtActivityGoal and keeps the achieved students and note id given to
 * it. On an OK result, OnClosed first rebuilds ComplatedStudentList from the returned students and
 * only then raises Closed, so the stored list already matches what handlers receive.
 */
using Growing.AuthorwareCore.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCStudentStatus.xaml 的交互逻辑(目标达成度详情)
    /// </summary>
    public partial class UCStudentStatus : UserControl
    {
        public UCStudentStatus(List<DicModel> complatedStudentList, string activityGoal, string teachNoteId)
        {
            InitializeComponent();
            this.ComplatedStudentList = complatedStudentList;
            this.ActivityGoal = activityGoal;
            this.txtActivityGoal.Text = activityGoal;
            this.TeachNoteId = teachNoteId;
        }

        public List<DicModel> ComplatedStudentList { get; set; }

        public string ActivityGoal { get; set; }

        public string TeachNoteId { get; set; }

        public event ClosedHandler Closed;
        public void OnClosed(bool isOk, List<StudentListModel> list)
        {
            // When isOk is false the previous list stays. On OK, a null list sets it to null, and
            // two returned students give two DicModel entries with only Id filled from StudentId.
            if (isOk)
            {
                //保存成功后，下次编辑以新的达成学生预选
                this.ComplatedStudentList = list == null ? null : list.Select(p => new DicModel() { Id = p.StudentId }).ToList();
            }
            if (Closed != null)
            {
                this.Closed(this, isOk, list);
            }
        }

        public delegate void ClosedHandler(object sender, bool isOk, List<StudentListModel> list);
    }
}
