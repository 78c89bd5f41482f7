/*
 * Overlay that shows itself and plays the CaptureStoryboard resource as a camera flash, hiding
 * again when Storyboard_Completed runs.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Growing.AuthorwareCenter.Views
{
    /// <summary>
    /// FlashingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FlashingWindow : Window
    {
        private Storyboard storyboard;

        public FlashingWindow()
        {
            InitializeComponent();

            storyboard = (Storyboard)Resources["CaptureStoryboard"];
        }

        public void Flashing()
        {
            Show();
            // Begin(this) runs the storyboard with this window as its target scope.
            storyboard.Begin(this);
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            Hide();
        }
    }
}
