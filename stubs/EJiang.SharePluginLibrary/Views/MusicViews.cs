// Stand-in for EJiang.SharePluginLibrary's music views (outside library): the shell's mini player (its playlist button raises ClickPlaylist),
// the playlist window and the music plug-in page, empty since there are no songs (see MusicLibViewModel).
using System.Windows;
using System.Windows.Controls;

namespace EJiang.SharePluginLibrary.Views
{
    public class UCMiniMusicPlayer : UserControl
    {
        public delegate void ClickPlaylistHandler(object sender);

        /// <summary>Raised when the playlist button is clicked.</summary>
        public event ClickPlaylistHandler ClickPlaylist;

        public UCMiniMusicPlayer()
        {
            Button playlist = new Button { Content = "♫", MinWidth = 32, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top };
            playlist.Click += (sender, e) =>
            {
                if (ClickPlaylist != null)
                {
                    ClickPlaylist(this);
                }
            };
            Content = playlist;
        }
    }

    public class MusicListWindow : Window
    {
        public MusicListWindow()
        {
            Width = 360;
            Height = 480;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }
    }

    public class UCMusicLibPlugin : UserControl
    {
    }
}
