// Stand-in for Vlc.DotNet.Wpf (Vlc.DotNet 3): VlcControl and its SourceProvider. CreatePlayer ignores the libvlc folder and gives a
// VlcMediaPlayer that plays through the WPF MediaElement this control shows.
using System;
using System.IO;
using System.Windows.Controls;
using Vlc.DotNet.Core;

namespace Vlc.DotNet.Wpf
{
    public class VlcVideoSourceProvider : IDisposable
    {
        private readonly MediaElement element;

        internal VlcVideoSourceProvider(MediaElement element)
        {
            this.element = element;
        }

        /// <summary>Null until CreatePlayer has run.</summary>
        public VlcMediaPlayer MediaPlayer { get; private set; }

        /// <summary>Creates the player; may be called from any thread.</summary>
        public void CreatePlayer(DirectoryInfo vlcLibDirectory)
        {
            if (MediaPlayer == null)
            {
                MediaPlayer = element.Dispatcher.Invoke(() => new VlcMediaPlayer(element));
            }
        }

        public void Dispose()
        {
            if (MediaPlayer != null)
            {
                MediaPlayer.Dispose();
                MediaPlayer = null;
            }
        }
    }

    public class VlcControl : UserControl, IDisposable
    {
        public VlcControl()
        {
            MediaElement element = new MediaElement();
            Content = element;
            SourceProvider = new VlcVideoSourceProvider(element);
        }

        public VlcVideoSourceProvider SourceProvider { get; private set; }

        public void Dispose()
        {
            SourceProvider.Dispose();
        }
    }
}
