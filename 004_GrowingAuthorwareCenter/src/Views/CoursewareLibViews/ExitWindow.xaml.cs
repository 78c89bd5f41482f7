/*
 * Dialog code-behind offering three choices: save and try both close it with DialogResult true and
 * differ only in IsSave, while close sets DialogResult false. Callers should read IsSave only
 * after a true result; after close it stays false.
 */
namespace Growing.AuthorwareCenter.Views.CoursewareLibViews
{
    /// <summary>
    /// ExitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ExitWindow
    {
        public ExitWindow()
        {
            this.InitializeComponent();

            this.btnClose.Click += this.BtnClose_Click;
            this.btnSave.Click += this.BtnSave_Click;
            this.btnTry.Click += this.BtnTry_Click;
        }

        private void BtnTry_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isSave = false;
            // Setting DialogResult closes a window shown with ShowDialog.
            this.DialogResult = true;
        }

        private void BtnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.isSave = true;
            this.DialogResult = true;
        }

        private void BtnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private bool isSave;
        public bool IsSave
        {
            get
            {
                return isSave;
            }
        }
    }
}
