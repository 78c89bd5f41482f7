// Stand-in for EJiang.SharePluginLibrary.ViewModels.UCFileDownloadViewModel (outside library): the download list state the shell watches
// (IsDownloading); the library's own downloads are not reproduced, so nothing is downloading.
using GalaSoft.MvvmLight.Messaging;

namespace EJiang.SharePluginLibrary.ViewModels
{
    public class UCFileDownloadViewModel
    {
        /// <summary>True while a file is being fetched (never here); the shell shows its transfer indicator then.</summary>
        public bool IsDownloading { get; private set; }

        /// <summary>Makes the shell's indicator match the list.</summary>
        public void ReadDownloadRecord()
        {
            Messenger.Default.Send(this);
        }

        public void StopDownload()
        {
        }
    }
}
