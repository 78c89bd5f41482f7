// Stand-in for EJiang.SharePluginLibrary.ViewModels.MusicLibViewModel (outside library): the music plug-in's playlist. The songs come from
// the music library's server, which the repo does not know, so there is none.
namespace EJiang.SharePluginLibrary.ViewModels
{
    public class MusicLibViewModel
    {
        /// <summary>Loads the playlist played last (none without the music library's server).</summary>
        public void LoadLastPlayListList()
        {
        }
    }
}
