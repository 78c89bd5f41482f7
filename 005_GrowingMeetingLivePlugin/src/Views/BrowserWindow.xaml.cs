/*
 * Window that shows a URL in a WPF WebBrowser and closes from btnClose. Before each navigation it
 * sets the Silent property of the underlying ActiveX browser object, which suppresses script error
 * dialogs.
 */
using System.Windows;


namespace Growing.MeetingLivePlugin.Views
{
    /// <summary>
    /// BrowserWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BrowserWindow : Window
    {
        public BrowserWindow()
        {
            InitializeComponent();
            webBrowser.Navigating += new System.Windows.Navigation.NavigatingCancelEventHandler(webBrowser_Navigating);
        }
        public BrowserWindow(string url)
            : this()
        {
            // The Uri constructor throws for a null or non-absolute URL.
            webBrowser.Source = new System.Uri(url);
        }

        void webBrowser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            SuppressScriptErrors(this.webBrowser, true);
        }
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SuppressScriptErrors(System.Windows.Controls.WebBrowser webBrowser, bool hide)
        {
            // The private field is read by reflection. If the field is missing or not yet set, the
            // method returns without changing anything; otherwise Silent is set through late-bound
            // InvokeMember.
            System.Reflection.FieldInfo fi = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

            if (fi == null)
            {
                return;
            }
            object obj = fi.GetValue(webBrowser);
            if (obj == null)
            {
                return;
            }
            obj.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, obj, new object[] { hide });
        }
    }
}
