using System;
using System.Windows;
using System.Windows.Threading;

namespace Growing.AuthorwareCenter.Controls
{
    /// <summary>
    /// The modeless notice behind GrowingMessageBox.Show(parent, text): it closes itself after a
    /// few seconds or on a click.
    /// </summary>
    public partial class GrowingNotifyMessageWindow : Window
    {
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2.5) };

        public GrowingNotifyMessageWindow()
        {
            InitializeComponent();
            timer.Tick += (sender, e) => { timer.Stop(); Close(); };
            this.Loaded += (sender, e) => timer.Start();
            this.MouseLeftButtonDown += (sender, e) => { timer.Stop(); Close(); };
        }

        public string MessageBoxText
        {
            get { return txtMessage.Text; }
            set { txtMessage.Text = value; }
        }
    }
}
