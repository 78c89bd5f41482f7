// Stand-in for EJiang.SharePluginLibrary.ViewModels.UCFileDownloadViewModel (outside library): the download list state the shell watches
// (IsDownloading); the library's own downloads are not reproduced, so nothing is downloading.
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace EJiang.SharePluginLibrary.ViewModels
{
    public class UCFileDownloadViewModel : ViewModelBase
    {
        private bool isDownloading;

        /// <summary>True while a file is being fetched; the shell shows its transfer indicator then.</summary>
        public bool IsDownloading
        {
            get { return isDownloading; }
            set
            {
                if (Set(ref isDownloading, value))
                {
                    Messenger.Default.Send(this);
                }
            }
        }

        /// <summary>Makes the shell's indicator match the list.</summary>
        public void ReadDownloadRecord()
        {
            Messenger.Default.Send(this);
        }

        public void StopDownload()
        {
            IsDownloading = false;
        }
    }
}
