/*
 * Keeps the note, whole-week flag, time list and activity date given to the constructor as public
 * properties, and tells its host about changes through two events. UpdateNoteComplated carries a
 * title, content and date, and DeleteNoteComplated carries no data. Neither event is raised on its
 * own: some caller must invoke the matching On method, which does nothing when no handler is
 * attached.
 */
using Growing.AuthorwareCore.Models;
using Quabetor.TeachPlanPlugin.Models;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCNoteDetail.xaml 的交互逻辑(视图模型在 ViewModels/UCNoteDetail.xaml.cs)
    /// </summary>
    public partial class UCNoteDetail : UserControl
    {
        public UCNoteDetail(TeachNoteModel teachNote, bool isWholeWeek, List<DicModel> timeList, DateTime activityDate)
        {
            InitializeComponent();
            this.TeachNote = teachNote;
            this.IsWholeWeek = isWholeWeek;
            this.TimeList = timeList;
            this.ActivityDate = activityDate;
        }

        public TeachNoteModel TeachNote { get; set; }

        public bool IsWholeWeek { get; set; }

        public List<DicModel> TimeList { get; set; }

        public DateTime ActivityDate { get; set; }

        public event UpdateNoteComplatedHandler UpdateNoteComplated;
        /// <summary>
        /// Passes this control as sender, so a handler can reach TeachNote and the other properties
        /// of the note that raised the event.
        /// </summary>
        public void OnUpdateNoteComplated(string title, string content, DateTime activityDate)
        {
            if (UpdateNoteComplated != null)
            {
                this.UpdateNoteComplated(this, title, content, activityDate);
            }
        }

        public delegate void UpdateNoteComplatedHandler(object sender, string title, string content, DateTime activityDate);

        public event EventHandler DeleteNoteComplated;
        /// <summary>
        /// Passes EventArgs.Empty because the delete notice has no payload beyond the sender.
        /// </summary>
        public void OnDeleteNoteComplated()
        {
            if (DeleteNoteComplated != null)
            {
                this.DeleteNoteComplated(this, EventArgs.Empty);
            }
        }
    }
}
