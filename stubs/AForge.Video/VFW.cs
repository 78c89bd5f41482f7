// Stand-in for AForge.Video.VFW's AVIWriter (AForge.NET): Video for Windows encoding is not available in this build,
// so Open fails with NotSupportedException (the recorder catches and logs it) and no file is written.
using System;
using System.Drawing;

namespace AForge.Video.VFW
{
    public class AVIWriter : IDisposable
    {
        /// <param name="codec">four-character code of the encoder, e.g. "XVID"</param>
        public AVIWriter(string codec)
        {
        }

        public void Open(string fileName, int width, int height)
        {
            throw new NotSupportedException("AVI encoding (Video for Windows) is not available in this build.");
        }

        public void AddFrame(Bitmap frameImage)
        {
            throw new InvalidOperationException("The AVI file is not open.");
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }
    }
}
