// Stand-in for SoundMixer.AviManager (AVI editing over Video for Windows): opens an AVI, counts its frames from the main header,
// and cannot mux audio here (AddAudioStream throws NotSupportedException, which the recorder catches and logs).
using System;
using System.IO;
using System.Text;

namespace SoundMixer
{
    public class VideoStream
    {
        internal VideoStream(int countFrames)
        {
            CountFrames = countFrames;
        }

        public int CountFrames { get; private set; }
    }

    public class AviManager
    {
        private readonly string fileName;

        /// <param name="open">true to open an existing file (the only use here)</param>
        public AviManager(string fileName, bool open)
        {
            this.fileName = fileName;
        }

        /// <summary>The video stream; its CountFrames is dwTotalFrames of the file's 'avih' header (0 when absent).</summary>
        public VideoStream GetVideoStream()
        {
            byte[] head = new byte[4096];
            int read;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                read = fs.Read(head, 0, head.Length);
            }
            string text = Encoding.ASCII.GetString(head, 0, read);
            int avih = text.IndexOf("avih", StringComparison.Ordinal);
            // 'avih', chunk size, then dwMicroSecPerFrame, dwMaxBytesPerSec, dwPaddingGranularity, dwFlags, dwTotalFrames.
            int offset = avih + 8 + 16;
            int frames = avih >= 0 && offset + 4 <= read ? BitConverter.ToInt32(head, offset) : 0;
            return new VideoStream(frames);
        }

        public void AddAudioStream(string waveFileName, int startAtFrameIndex)
        {
            throw new NotSupportedException("Adding an audio stream to an AVI is not available in this build.");
        }

        public void Close()
        {
        }
    }
}
