// Stand-in for EJiang.SharePluginLibrary.ViewModels.MusicLibViewModel (outside library): the music plug-in's playlist. The songs come from
// the music library's server, which the repo does not know, so the playlist starts empty.
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace EJiang.SharePluginLibrary.ViewModels
{
    public class MusicLibViewModel : ViewModelBase
    {
        public MusicLibViewModel()
        {
            PlayList = new ObservableCollection<string>();
        }

        /// <summary>Names of the songs in the current playlist.</summary>
        public ObservableCollection<string> PlayList { get; private set; }

        /// <summary>Loads the playlist played last (none without the music library's server).</summary>
        public void LoadLastPlayListList()
        {
            PlayList.Clear();
        }
    }
}
