// Stand-in for Vlc.DotNet.Core (Vlc.DotNet 3): the media player and its events as 004's video, audio and camera windows use them.
// No libvlc here: the player hands on to a WPF MediaElement (Play, Pause, State, Time, Length, Audio.Volume), on that element's UI thread.
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Threading;
using Vlc.DotNet.Core.Interops.Signatures;

namespace Vlc.DotNet.Core.Interops.Signatures
{
    /// <summary>The player states that this stand-in reports.</summary>
    public enum MediaStates
    {
        /// <summary>
        /// The library's MediaStates also has Opening, Buffering, Ended and Error; this stub
        /// reports only these four, so the end of the media and a failed load both leave Stopped.
        /// </summary>
        NothingSpecial,
        Playing,
        Paused,
        Stopped
    }
}

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayerMediaChangedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerOpeningEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerPlayingEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerStoppedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerTimeChangedEventArgs : EventArgs
    {
    }

    public class VlcMediaPlayerAudioVolumeEventArgs : EventArgs
    {
    }

    public sealed class AudioManagement
    {
        private readonly VlcMediaPlayer player;

        internal AudioManagement(VlcMediaPlayer player)
        {
            this.player = player;
        }

        /// <summary>Volume 0..100.</summary>
        public int Volume
        {
            get { return player.Invoke(() => (int)Math.Round(player.Element.Volume * 100)); }
            set
            {
                player.Invoke(() => player.Element.Volume = Math.Max(0, Math.Min(100, value)) / 100.0);
                player.RaiseAudioVolume();
            }
        }
    }

    public sealed class VlcMediaPlayer : IDisposable
    {
        private readonly DispatcherTimer timer;
        private Uri source;

        internal VlcMediaPlayer(MediaElement element)
        {
            Element = element;
            Audio = new AudioManagement(this);
            element.LoadedBehavior = MediaState.Manual;
            element.UnloadedBehavior = MediaState.Manual;
            // Playing follows WPF's MediaOpened on the element's UI thread; the library raises its
            // events on libvlc's own threads.
            element.MediaOpened += (sender, e) => Playing?.Invoke(this, new VlcMediaPlayerPlayingEventArgs());
            // End of media and a failed load both stop playback and raise Stopped here; the
            // library raises EndReached or EncounteredError for these.
            element.MediaEnded += (sender, e) => StopPlayback();
            element.MediaFailed += (sender, e) => StopPlayback();
            // TimeChanged comes from this 250 ms timer while playing, not from the media's own
            // clock as in the library.
            timer = new DispatcherTimer(DispatcherPriority.Background, element.Dispatcher) { Interval = TimeSpan.FromMilliseconds(250) };
            timer.Tick += (sender, e) => TimeChanged?.Invoke(this, new VlcMediaPlayerTimeChangedEventArgs());
        }

        public event EventHandler<VlcMediaPlayerMediaChangedEventArgs> MediaChanged;

        public event EventHandler<VlcMediaPlayerOpeningEventArgs> Opening;

        public event EventHandler<VlcMediaPlayerPlayingEventArgs> Playing;

        public event EventHandler<VlcMediaPlayerStoppedEventArgs> Stopped;

        public event EventHandler<VlcMediaPlayerTimeChangedEventArgs> TimeChanged;

        public event EventHandler<VlcMediaPlayerAudioVolumeEventArgs> AudioVolume;

        internal MediaElement Element { get; private set; }

        public AudioManagement Audio { get; private set; }

        public MediaStates State { get; private set; }

        /// <summary>Position in milliseconds.</summary>
        public long Time
        {
            get { return Invoke(() => (long)Element.Position.TotalMilliseconds); }
            set { Invoke(() => Element.Position = TimeSpan.FromMilliseconds(value)); }
        }

        /// <summary>Length of the media in milliseconds, 0 until it is open.</summary>
        public long Length
        {
            get { return Invoke(() => Element.NaturalDuration.HasTimeSpan ? (long)Element.NaturalDuration.TimeSpan.TotalMilliseconds : 0L); }
        }

        /// <summary>Plays a URL or path; the media playing now resumes if it is the same.</summary>
        public void Play(string mrl)
        {
            Play(new Uri(mrl, UriKind.RelativeOrAbsolute));
        }

        public void Play(FileInfo file)
        {
            Play(new Uri(file.FullName));
        }

        private void Play(Uri uri)
        {
            Invoke(() =>
            {
                // Playing the same URI again only resumes it here, where the library sets the
                // media anew and plays it from the start.
                if (source == null || source != uri)
                {
                    source = uri;
                    MediaChanged?.Invoke(this, new VlcMediaPlayerMediaChangedEventArgs());
                    Opening?.Invoke(this, new VlcMediaPlayerOpeningEventArgs());
                    Element.Source = uri;
                    Element.Play();
                }
                else
                {
                    Element.Play();
                    Playing?.Invoke(this, new VlcMediaPlayerPlayingEventArgs());
                }
                State = MediaStates.Playing;
                timer.Start();
            });
        }

        /// <summary>Resumes the media that is set.</summary>
        public void Play()
        {
            Play(source);
        }

        public void Pause()
        {
            Invoke(() =>
            {
                Element.Pause();
                State = MediaStates.Paused;
                timer.Stop();
            });
        }

        public void Dispose()
        {
            Invoke(() =>
            {
                timer.Stop();
                Element.Stop();
                Element.Close();
                source = null;
                State = MediaStates.NothingSpecial;
            });
        }

        internal void RaiseAudioVolume()
        {
            AudioVolume?.Invoke(this, new VlcMediaPlayerAudioVolumeEventArgs());
        }

        internal T Invoke<T>(Func<T> func)
        {
            return Element.Dispatcher.CheckAccess() ? func() : Element.Dispatcher.Invoke(func);
        }

        internal void Invoke(Action action)
        {
            if (Element.Dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                Element.Dispatcher.Invoke(action);
            }
        }

        private void StopPlayback()
        {
            timer.Stop();
            Element.Stop();
            State = MediaStates.Stopped;
            Stopped?.Invoke(this, new VlcMediaPlayerStoppedEventArgs());
        }
    }
}
