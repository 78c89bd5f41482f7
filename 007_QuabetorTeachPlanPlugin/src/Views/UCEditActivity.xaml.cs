/*
 * Provides the dialog for adding an activity, or for editing one through the second constructor,
 * which also records the activity id and class flag. The type and time lists go to the view model.
 * The time list and activity date are also kept on the control for the selection handler to use.
 * Changing the activity type decides whether the time row shows. Merged types collapse it, and
 * other types show it and choose a time option from the stored activity date. Closed hands an
 * ActivityListModel to its handlers.
 */
using Quabetor.TeachPlanPlugin.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCEditActivity.xaml 的交互逻辑
    /// </summary>
    public partial class UCEditActivity : UserControl
    {
        UCEditActivityViewModel vm = null;
        public UCEditActivity(string weekId, string typeId, List<Growing.AuthorwareCore.Models.ActivityTypeModel> typeList,
            string acitivityDate, List<Growing.AuthorwareCore.Models.DicModel> timeList)
        {
            InitializeComponent();

            // The handler is attached before SelectedType is set below. The control values are
            // assigned before that as well, so if setting the type changes the combo box
            // selection, the handler already finds TimeList and ActivityDate.
            this.cBoxType.SelectionChanged += new SelectionChangedEventHandler(this.CBoxType_SelectionChanged);

            vm = this.DataContext as UCEditActivityViewModel;

            this.WeekId = weekId;
            vm.TypeList = typeList;
            this.ActivityDate = acitivityDate;
            this.TimeList = timeList;
            vm.TimeList = timeList;
            // When no type has an Id equal to typeId, SelectedType becomes null.
            vm.SelectedType = typeList.FirstOrDefault(p => p.Id == typeId);
        }

        //编辑课程构函数
        public UCEditActivity(string weekId, string typeId, List<Growing.AuthorwareCore.Models.ActivityTypeModel> typeList,
            string acitivityDate, List<Growing.AuthorwareCore.Models.DicModel> timeList, string activityId, int isClass) : this(weekId, typeId, typeList, acitivityDate, timeList)
        {
            this.ActivityId = activityId;
            // Only the value 1 counts as a class, so 0 or 2 both give false.
            this.IsClass = isClass == 1;
        }

        private void CBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.cBoxType.SelectedItem != null)
            {
                Growing.AuthorwareCore.Models.ActivityTypeModel selectedGrade = (Growing.AuthorwareCore.Models.ActivityTypeModel)this.cBoxType.SelectedItem;

                // An IsMerge value of 1 hides the time row by giving it zero height, and any other
                // value shows it.
                if (selectedGrade.IsMerge == 1)
                {
                    rowTime.Height = new GridLength(0);
                }
                else
                {
                    rowTime.Height = GridLength.Auto;
                    if (string.IsNullOrEmpty(this.ActivityDate))
                    {
                        // With no activity date the first time option is chosen, for example the
                        // first entry of a list of three. First throws if the list is empty.
                        vm.SelectedTime = TimeList.First();
                    }
                    else
                    {
                        // The stored date string is compared directly with each option's Id. With
                        // no match, SelectedTime is set to null.
                        vm.SelectedTime = TimeList.FirstOrDefault(p => p.Id == this.ActivityDate);
                    }

                }
            }
        }

        public string WeekId { get; set; }

        public string ActivityId { get; set; }

        public bool IsClass { get; set; }

        public List<Growing.AuthorwareCore.Models.DicModel> TimeList { get; set; }

        public string ActivityDate { get; set; }

        public event ClosedHandler Closed;
        public void OnClosed(Growing.AuthorwareCore.Models.ActivityListModel model)
        {
            if (Closed != null)
            {
                this.Closed(this, model);
            }
        }

        public delegate void ClosedHandler(object sender, Growing.AuthorwareCore.Models.ActivityListModel model);

    }
}
