// Stand-in for EJiang.SharePluginLibrary's SharePluginConfig and ControlledTypes (outside library): the state the platform shell hands to the share plug-ins.
using System.Windows;
using EJiang.SharePluginLibrary.ViewModels;

namespace EJiang.SharePluginLibrary
{
    /// <summary>Which plug-in the shell's media controls drive.</summary>
    public enum ControlledTypes
    {
        None,
        MusicLib
    }

    public static class SharePluginConfig
    {
        public static ControlledTypes ControlType = ControlledTypes.None;

        /// <summary>The music view model shared by the mini player, the playlist window and the music plug-in.</summary>
        public static MusicLibViewModel MusicLibVM;

        /// <summary>A pop-up window a plug-in has open; the shell closes it on exit.</summary>
        public static Window PopWindow;
    }
}
