/*
 * Hosts the detail view for one activity and keeps the inputs it was opened with, for the view
 * model found in the markup's DataContext to use. The time options go to that view model, while
 * the activity id, type list and original-view flag stay on the control. Three events report a
 * deleted activity, a changed teaching note and closing. Each is raised through a public method
 * that does nothing when no handler is attached.
 */
using Quabetor.TeachPlanPlugin.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCActivityDetail.xaml 的交互逻辑
    /// </summary>
    public partial class UCActivityDetail : UserControl
    {
        UCActivityDetailViewModel vm = null;
        public UCActivityDetail(string id, List<Growing.AuthorwareCore.Models.ActivityTypeModel> typeList,
            List<Growing.AuthorwareCore.Models.DicModel> timeList, bool isSeeOrginal = false)
        {
            InitializeComponent();
            // The `as` cast gives null unless the DataContext is a UCActivityDetailViewModel, and
            // the TimeList assignment below would then throw, so the markup must supply that view
            // model. It is read after InitializeComponent so that a DataContext set in the markup
            // is already in place.
            vm = this.DataContext as UCActivityDetailViewModel;
            this.ActivityId = id;
            this.TypeList = typeList;
            vm.TimeList = timeList;
            // The flag defaults to false when the caller leaves out the last argument.
            this.IsSeeOrginal = isSeeOrginal;
        }

        public string ActivityId { get; set; }

        public List<Growing.AuthorwareCore.Models.ActivityTypeModel> TypeList { get; set; }

        public bool IsSeeOrginal { get; set; }

        public event DeleteActivityComplatedHandler DeleteActivityComplated;
        public void OnDeleteActivityComplated()
        {
            if (DeleteActivityComplated != null)
            {
                this.DeleteActivityComplated(this);
            }
        }

        public delegate void DeleteActivityComplatedHandler(object sender);

        public event TeachNoteChangedHandler TeachNoteChanged;
        /// <summary>
        /// The integer is passed through to handlers unchanged, and its meaning is left to them.
        /// </summary>
        public void OnTeachNoteChanged(int type)
        {
            if (TeachNoteChanged != null)
            {
                this.TeachNoteChanged(this, type);
            }
        }

        public delegate void TeachNoteChangedHandler(object sender, int type);

        public event ClosedHandler Closed;
        public void OnClosed()
        {
            if (Closed != null)
            {
                this.Closed(this);
            }
        }

        public delegate void ClosedHandler(object sender);

    }
}
