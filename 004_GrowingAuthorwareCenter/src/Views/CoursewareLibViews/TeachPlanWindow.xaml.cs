using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Growing.AuthorwareCore.Helpers;

namespace Growing.AuthorwareCenter.Views.CoursewareLibViews
{
    /// <summary>
    /// Shows the teaching plan of a courseware (its RTF text) read-only.
    /// </summary>
    public partial class TeachPlanWindow : Window
    {
        public TeachPlanWindow()
        {
            InitializeComponent();
            rectTitle.MouseLeftButtonDown += (sender, e) => DragMove();
        }

        /// <summary>
        /// Shows the RTF text; empty or unreadable text leaves the page blank.
        /// </summary>
        public void LoadRtf(string rtf)
        {
            rtbPlan.Document.Blocks.Clear();
            if (string.IsNullOrEmpty(rtf))
            {
                return;
            }
            try
            {
                TextRange range = new TextRange(rtbPlan.Document.ContentStart, rtbPlan.Document.ContentEnd);
                using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(rtf)))
                {
                    range.Load(stream, DataFormats.Rtf);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
