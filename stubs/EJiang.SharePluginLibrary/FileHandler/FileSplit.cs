// Stand-in for EJiang.SharePluginLibrary.FileHandler.FileSplit (outside library): reads a file in fixed-size pieces for the chunked upload.
using System;
using System.IO;

namespace EJiang.SharePluginLibrary.FileHandler
{
    public class FileSplit
    {
        private readonly string filePath;

        public FileSplit(string filePath)
        {
            this.filePath = filePath;
            FileSize = new FileInfo(filePath).Length;
        }

        /// <summary>Length of the file in bytes.</summary>
        public long FileSize { get; private set; }

        /// <summary>Largest piece GetPieceByOffset returns (1 MB).</summary>
        public int PieceSize
        {
            get { return 1024 * 1024; }
        }

        /// <summary>The bytes from offset on, at most PieceSize of them; empty at or past the end.</summary>
        public byte[] GetPieceByOffset(long offset)
        {
            if (offset < 0 || offset >= FileSize)
            {
                return new byte[0];
            }
            int length = (int)Math.Min(PieceSize, FileSize - offset);
            byte[] buffer = new byte[length];
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                int read = 0;
                while (read < length)
                {
                    int n = fs.Read(buffer, read, length - read);
                    if (n == 0)
                    {
                        break;
                    }
                    read += n;
                }
                if (read < length)
                {
                    Array.Resize(ref buffer, read);
                }
            }
            return buffer;
        }
    }
}
