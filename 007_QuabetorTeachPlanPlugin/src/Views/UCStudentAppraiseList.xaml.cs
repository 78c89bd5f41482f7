/*
 * Loads its XAML layout and stores the record id from the constructor in RecordId; nothing in this
 * class reads it again.
 */
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCStudentAppraiseList.xaml 的交互逻辑
    /// </summary>
    public partial class UCStudentAppraiseList : UserControl
    {
        public UCStudentAppraiseList(string recordId)
        {
            InitializeComponent();
            this.RecordId = recordId;
        }

        public string RecordId { get; set; }
    }
}
