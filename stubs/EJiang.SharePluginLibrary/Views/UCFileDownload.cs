// Stand-in for EJiang.SharePluginLibrary.Views.UCFileDownload (outside library): the download part of the shell's transfer pop-up,
// built in code; it forwards to its UCFileDownloadViewModel (DataContext).
using System.Windows.Controls;
using EJiang.SharePluginLibrary.ViewModels;

namespace EJiang.SharePluginLibrary.Views
{
    public class UCFileDownload : UserControl
    {
        public void ReadDownloadRecord()
        {
            UCFileDownloadViewModel vm = DataContext as UCFileDownloadViewModel;
            if (vm != null)
            {
                vm.ReadDownloadRecord();
            }
        }

        public void StopDownload()
        {
            UCFileDownloadViewModel vm = DataContext as UCFileDownloadViewModel;
            if (vm != null)
            {
                vm.StopDownload();
            }
        }
    }
}
