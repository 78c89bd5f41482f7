/*
 * Provides a dialog for writing a new teaching note or editing an existing one. The second
 * constructor chains to the first and then applies the existing content and note id. Whether the
 * time row is shown depends on IsWholeWeek. A whole-week note shows the row and preselects a time
 * option, and any other note collapses the row to zero height. Closing passes back an OK flag, a
 * note model and a list of target statuses to the Closed handlers.
 */
using Quabetor.TeachPlanPlugin.Models;
using Quabetor.TeachPlanPlugin.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCAddNote.xaml 的交互逻辑
    /// </summary>
    public partial class UCAddNote : UserControl
    {
        UCAddNoteViewModel vm = null;
        public UCAddNote(string activityId, string title, bool isWholeWeek,
            List<Growing.AuthorwareCore.Models.DicModel> timeList, DateTime activityDate)
        {
            InitializeComponent();
            // The view model must come from the DataContext after InitializeComponent, because
            // every vm assignment below would throw if the cast returned null.
            vm = this.DataContext as UCAddNoteViewModel;
            this.ActivityId = activityId;
            vm.NoteTitle = title;
            this.IsWholeWeek = isWholeWeek;
            this.ActivityDate = activityDate;
            vm.TimeList = timeList;
            if (this.IsWholeWeek)
            {
                this.rowTime.Height = GridLength.Auto;
                // A new whole-week note starts on the first time option, and First throws if the
                // list is empty.
                vm.SelectedTime = timeList.First();
            }
            else
            {
                this.rowTime.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// The chained constructor runs first, so the row height and selected time it sets are
        /// replaced by the ones below.
        /// </summary>
        public UCAddNote(string activityId, string title, bool isWholeWeek, 
            List<Growing.AuthorwareCore.Models.DicModel> timeList, DateTime activityDate,
            string content, string noteId) : this(activityId, title, isWholeWeek, timeList, activityDate)
        {
            vm.NoteContent = content;
            this.NoteId = noteId;
            
            if (this.IsWholeWeek)
            {
                this.rowTime.Height = GridLength.Auto;
                // The existing note's date is formatted as four-digit year, two-digit month and
                // two-digit day joined by hyphens, then matched against each option's Id. If
                // nothing matches, SelectedTime becomes null rather than keeping the first option.
                vm.SelectedTime = timeList.FirstOrDefault(p => p.Id == activityDate.ToString("yyyy-MM-dd"));
            }
            else
            {
                this.rowTime.Height = new GridLength(0);
            }
        }

        public string ActivityId { get; set; }

        public string NoteId { get; set; }

        public bool IsWholeWeek { get; set; }

        public DateTime ActivityDate { get; set; }

        public event ClosedHandler Closed;
        public void OnClosed(bool isOk, TeachNoteModel model, List<TargetStatusModel> list)
        {
            if (Closed != null)
            {
                this.Closed(this, isOk, model, list);
            }
        }

        public delegate void ClosedHandler(object sender, bool isOk, TeachNoteModel model, List<TargetStatusModel> list);
    }
}
