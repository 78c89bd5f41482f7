// Stand-in for Unosquare.FFME.MediaElement (FFME, ffmpeg-based WPF player, assembly ffme.win): shows the media through WPF's own MediaElement
// (paused on its first frame), reports MediaOpened once a source is set, and reads the video codec with the ffprobe found in FFmpegDirectory.
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Controls;

namespace Unosquare.FFME
{
    public class MediaElement : UserControl, IDisposable
    {
        private readonly System.Windows.Controls.MediaElement element;
        private Uri source;
        private string videoCodec;

        public MediaElement()
        {
            element = new System.Windows.Controls.MediaElement
            {
                LoadedBehavior = MediaState.Pause,
                UnloadedBehavior = MediaState.Manual,
                ScrubbingEnabled = true
            };
            Content = element;
        }

        /// <summary>Raised on the UI thread after a new Source is set; the stand-in opens no media of its own.</summary>
        public event EventHandler MediaOpened;

        /// <summary>Folder holding ffmpeg.exe and ffprobe.exe.</summary>
        public static string FFmpegDirectory { get; set; }

        /// <summary>The media shown; may be read from any thread.</summary>
        public Uri Source
        {
            get { return source; }
            set
            {
                source = value;
                videoCodec = null;
                element.Source = value;
                if (value != null)
                {
                    Dispatcher.BeginInvoke(new Action(() => MediaOpened?.Invoke(this, EventArgs.Empty)));
                }
            }
        }

        /// <summary>Name of the first video stream's codec as ffprobe gives it (e.g. "h264"); empty when it cannot be read.</summary>
        public string VideoCodec
        {
            get
            {
                if (videoCodec == null)
                {
                    videoCodec = ReadVideoCodec(source);
                }
                return videoCodec;
            }
        }

        public void Dispose()
        {
            element.Dispatcher.Invoke(() =>
            {
                element.Stop();
                element.Close();
            });
        }

        private static string ReadVideoCodec(Uri media)
        {
            string ffprobe = Path.Combine(FFmpegDirectory ?? string.Empty, "ffprobe.exe");
            if (media == null || !File.Exists(ffprobe))
            {
                return string.Empty;
            }
            ProcessStartInfo info = new ProcessStartInfo(ffprobe,
                string.Format("-v error -select_streams v:0 -show_entries stream=codec_name -of default=noprint_wrappers=1:nokey=1 \"{0}\"", media.IsFile ? media.LocalPath : media.OriginalString))
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }
    }
}
