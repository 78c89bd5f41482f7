/*
 * Keeps the achieved-student list given to the constructor and reports closing through Closed,
 * which carries an OK flag and a list of students. OnClosed forwards both values unchanged and
 * does nothing when no handler is attached.
 */
using Growing.AuthorwareCore.Models;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCSelectStudent.xaml 的交互逻辑(选择达成目标的学生)
    /// </summary>
    public partial class UCSelectStudent : UserControl
    {
        public UCSelectStudent(List<DicModel> complatedStudentList)
        {
            InitializeComponent();
            this.ComplatedStudentList = complatedStudentList;
        }

        /// <summary>
        /// 已达成的学生(Id)，打开时预先选中
        /// </summary>
        public List<DicModel> ComplatedStudentList { get; set; }

        public event ClosedHandler Closed;
        /// <summary>
        /// The list passed here is separate from ComplatedStudentList, which this method leaves as
        /// it was.
        /// </summary>
        public void OnClosed(bool isOk, List<StudentListModel> list)
        {
            if (Closed != null)
            {
                this.Closed(this, isOk, list);
            }
        }

        public delegate void ClosedHandler(object sender, bool isOk, List<StudentListModel> list);
    }
}
