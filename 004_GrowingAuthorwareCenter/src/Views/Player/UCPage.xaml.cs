/*
 * User control for one presentation page that opens resource players and lists every resource of
 * the document. Its template parts are found by name through contentControl.Template.FindName, so
 * these methods need the template applied. A resource button first calls CloseAllPlayerWindow,
 * which hides the resource popup and closes earlier players, then opens one player window owned by
 * the host window. LoadAllResource gathers the resources of all slides on a worker thread and then
 * shows or hides the all-resources button on the UI thread.
 */
using Growing.Authorware;
using Growing.Authorware.Core;
using Growing.Authorware.Models;
using Growing.AuthorwareCenter.Controls;
using Growing.AuthorwareCenter.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace Growing.AuthorwareCenter.Views.Player
{
    /// <summary>
    /// UCPage.xaml 的交互逻辑
    /// </summary>
    public partial class UCPage : UserControl
    {
        public UCPage()
        {
            InitializeComponent();          
        }

        /// <summary>
        /// The document is used only by LoadAllResource; the parameterless constructor leaves it
        /// null.
        /// </summary>
        public UCPage(Presentation doc):this()
        {
            this.document = doc;
        }

        /// <summary>
        /// The last player of each kind opened, kept so CloseAllPlayerWindow can close them; the
        /// fields are not cleared after closing.
        /// </summary>
        private AudioPlayerWindow audioPlayerWindow;
        private VideoPlayerWindow videoPlayerWindow;
        private FlashPlayerWindow flashPlayerWindow;
        private Presentation document;

        public ContentPresenter GridContent
        {
            get
            {
                return this.contentControl.Template.FindName("PART_SlidePart", this.contentControl) as ContentPresenter;
            }
        }

        private void btnResource_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag must hold the ResourceModel to play.
            var resource = (sender as Button).Tag as ResourceModel;
            CloseAllPlayerWindow();
            // Resource types other than video, Flash and audio open nothing, though earlier
            // players are still closed.
            if (resource.ResourceType == ResourceTypes.Video)
            {
                videoPlayerWindow = new VideoPlayerWindow();
                videoPlayerWindow.Owner = Window.GetWindow(this);
                videoPlayerWindow.Show();
                videoPlayerWindow.Play(resource.Name, resource.Url);
                return;
            }
            else if (resource.ResourceType == ResourceTypes.Flash)
            {
                flashPlayerWindow = new FlashPlayerWindow(resource.Name,resource.Url);
                flashPlayerWindow.Owner = Window.GetWindow(this);
                flashPlayerWindow.Show();
                return;
            }
            else if (resource.ResourceType == ResourceTypes.Audio)
            {
                // The list's top-left point, taken relative to this control, sets the player's
                // Left, and its Top less the player height and 10 pixels; e.g. (40, 600) with
                // height 120 gives Left 40, Top 470.
                var position = (this.contentControl.Template.FindName("PART_Resources", this.contentControl) as ListBox).TranslatePoint(new Point(0, 0), this);
                audioPlayerWindow = new AudioPlayerWindow();
                audioPlayerWindow.Left = position.X;
                audioPlayerWindow.Top = position.Y - audioPlayerWindow.Height - 10;
                audioPlayerWindow.Owner = Window.GetWindow(this);
                audioPlayerWindow.Show();
                audioPlayerWindow.Play(resource.Name, resource.Url);
                return;
            }            
        }

        private void btnAllResource_Click(object sender, RoutedEventArgs e)
        {
            // Shows the popupResource Grid from the template; btnCloseRes_Click hides it again.
            var playerList = this.contentControl.Template.FindName("popupResource", this.contentControl) as Grid;
            playerList.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnCloseRes_Click(object sender, RoutedEventArgs e)
        {
            var playerList = this.contentControl.Template.FindName("popupResource", this.contentControl) as Grid;
            playerList.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void LoadAllResource()
        {
            Task.Factory.StartNew(() =>
               {
                   List<ResourceModel> resList = new List<ResourceModel>();
                   // Resources are collected in slide order, then list order, with duplicates
                   // kept.
                   foreach (var item in this.document.Slides)
                   {
                       foreach (var resItem in item.ResourceList)
                       {
                           resList.Add(resItem);
                       }
                   }

                   return resList;
               }).ContinueWith((t) =>
               {
                   this.Dispatcher.BeginInvoke(new Action(() =>
                   {
                       var btnAllResource = this.contentControl.Template.FindName("btnAllResource", this.contentControl) as GrowingButton;
                       // The all-resources button appears, and the list's ItemsSource is set, only
                       // when at least one resource exists.
                       if(t.Result.Count > 0)
                       {
                           btnAllResource.Visibility = System.Windows.Visibility.Visible;
                           (this.contentControl.Template.FindName("PART_AllResources", this.contentControl) as ListBox).ItemsSource = t.Result;
                       }
                       else
                       {
                           btnAllResource.Visibility = System.Windows.Visibility.Collapsed;
                       }
                   }));
               });
        }

        public void CloseAllPlayerWindow()
        {
            // A template without popupResource is skipped here instead of failing.
            var windResource= this.contentControl.Template.FindName("popupResource", this.contentControl) as Grid;
            if(windResource != null)
            {
                windResource.Visibility = Visibility.Collapsed;
            }
            if (videoPlayerWindow != null)
            {
                videoPlayerWindow.Close();
            }
            if (audioPlayerWindow != null)
            {
                audioPlayerWindow.Close();
            }
            if (flashPlayerWindow != null)
            {
                flashPlayerWindow.Close();
            }
        }
    }
}
