/*
 * Shows a reply input with OK and Cancel buttons and reports the result through the Closed event.
 * OK is refused while the text box is empty or whitespace. Otherwise the text is copied into
 * ReplyContent before Closed is raised with true, so handlers can read it. Cancel raises Closed
 * with false and leaves ReplyContent as it was.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EJiang.CustomControlLibrary;
using System.Windows.Threading;

namespace Quabetor.TeachPlanPlugin.Views
{
    /// <summary>
    /// UCAddReply.xaml 的交互逻辑
    /// </summary>
    public partial class UCAddReply : UserControl
    {
        public UCAddReply()
        {
            InitializeComponent();
            this.btnOK.Click += new RoutedEventHandler(BtnOK_Click);
            this.btnCancel.Click += new RoutedEventHandler(BtnCancel_Click);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.OnClosed(false);
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtContent.Text))
            {
                // The prompt text is looked up in the application resources under the "InputReply"
                // key, and a full-width exclamation mark is added to it. The dialog stays open
                // after the prompt.
                EJiangMessageBox.Show(Application.Current.Resources["InputReply"].ToString() + "！");
                return;
            }
            this.ReplyContent = txtContent.Text;
            this.OnClosed(true);
        }

        public string ReplyContent { get; set; }

        public event ClosedHandler Closed;
        public void OnClosed(bool isOk)
        {
            if (Closed != null)
            {
                this.Closed(this, isOk);
            }
        }

        public delegate void ClosedHandler(object sender, bool isOk);
    }
}
